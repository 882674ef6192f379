/*
 * Serializable pair of a float chance and an int object index.
 */
using System;

[Serializable]
public class partner
{
    public float chance;
    public int spawnObject;
}
