/*
 * Serializable data holder for a clumping toggle, a breaking torque value and two colors.
 */
using System;
using UnityEngine;

[Serializable]
public class ClumpingSettings
{
    public bool Clumps;
    public float breakingTorque;
    public Color NormalColor;
    public Color ActiveColor;
}
