/*
 * Serializable pairing of a particle system object with a rotate flag.
 */
using System;
using UnityEngine;

[Serializable]
public class ParticleAttach
{
    public GameObject particleSystem;
    public bool rotate;
}
