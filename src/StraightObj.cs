/*
 * Serializable holder of a single speed value.
 */
using System;

[Serializable]
public class StraightObj
{
    public float speed;
}
