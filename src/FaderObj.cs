/*
 * Serializable holder of four float values: a height offset, a range, a limit and a time.
 */
using System;

[Serializable]
public class FaderObj
{
    public float heightOffset;
    public float range;
    public float fadeLimit;
    public float fadeTime;

}
