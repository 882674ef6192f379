/*
 * Serializable data holder pairing an acceleration vector, which starts at zero, with two colors
 * and a trigger object.
 */
using System;
using UnityEngine;

[Serializable]
public class DiveBombObj
{
    public Vector2 DiveAcceleration = Vector2.zero;
    public Color NormalColor;
    public Color ActiveColor;
    public GameObject Trigger;
}
