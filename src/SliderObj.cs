/*
 * Serializable holder of five floats: two speeds, two scales and an x range.
 */
using System;

[Serializable]
public class SliderObj
{
    public float speed;
    public float centerSpeed;
    public float xScale;
    public float yScale;
    public float xRange;
}
