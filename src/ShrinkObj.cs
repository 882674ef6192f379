/*
 * Serializable shrink flag, a multiplier that defaults to 0.5, and a trigger object.
 */
using System;
using UnityEngine;

[Serializable]
public class ShrinkObj
{
    public bool Shrinks;
    public float Multiplier = 0.5f;
    public GameObject Trigger;
}
