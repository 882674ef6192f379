/*
 * Serializable minimum and maximum bounds for each color channel, plus a flag that turns
 * randomizing on.
 */
using System;

[Serializable]
public class ColorRand
{
    public bool randomize = false;
    public float rMin;
    public float bMin;
    public float gMin;
    public float rMax;
    public float bMax;
    public float gMax;
}
