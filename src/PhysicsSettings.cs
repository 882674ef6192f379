/*
 * Serializable bundle of physics values that nests the dive-bomb, clumping and shrink settings
 * objects, so one instance carries all three alongside its own fields. MassModifier and
 * VelocityModifier start at 1, AngularVelocityRange at 30 and both vectors at zero.
 */
using System;
using UnityEngine;

[Serializable]
public class PhysicsSettings
{
    public float MassModifier = 1;
    public Vector2 AdditionalAcceleration = Vector2.zero;
    public DiveBombObj diveBomb;

    public float minAngularVelocity;
    public bool windBased;
    public float AngularVelocityRange = 30;

    public float VelocityModifier = 1;
    public float friction;
    public float angularFriction;
    public Vector2 MovementBias = Vector2.zero;
    public string OverrideLayer;

    // Set Up Physics
    public bool NonUpward;
    public bool NonRotational;

    // Clumping
    public ClumpingSettings Clumping;

    // Shrinking
    public ShrinkObj Shrink;

    public float ScaleMass;
    public float ScaleSpeed;
}
