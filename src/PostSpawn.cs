/*
 * Serializable pair of an int index, which starts at -1, and a float chance.
 */
using System;

[Serializable]
public class PostSpawn
{
    public int   @object = -1;
    public float chance;
}
