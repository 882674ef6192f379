using System;
using UnityEngine;

/// <summary>
/// Holds the serialized spawn setup for a single object type.
/// </summary>
[Serializable]
public class SpawnSettings
{
    public GameObject @object;
    public string Name;
    public float ChangeTime = 10;
    public float SpawnPriority;
    public float SpawnStartTime;
    /// <summary> Fill to capacity at or below this number. </summary>
    public float SpawnThreshold = 1;
    public int SpawnNumber = 1;
    /// <summary> How crowded the @object is in the scene. This roughly equates to the z depth. </summary>
    public int zDepth = 10;
    public bool DestructiveSpawn;
    public float ScaleNumber;
    public bool CycleSpawn;
    public float ScaleModifier = 1;
    public float ScaleXOffset = 0.5f;
    public float ScaleYOffset = 0.5f;
    public int PixelSize = 72;
    public float PositionOffset = 1f;
    public float ExclusionOffset;
    public bool OneSided;
    public int YScatter;
    public bool Formation;
    /// <summary>
    /// The number of instances created ahead of time for reuse.
    /// </summary>
    public int preallocate = 100;
    /// <summary>
    /// Holds indices of other spawn settings that come along with this one.
    /// </summary>
    public int[] partners;
    public PostSpawn postSpawn;
    public float preDelay;
    public float postDelay;
    /// <summary>
    /// The all-zero alpha default works as an unset colour.
    /// </summary>
    public Color color = new Color(0, 0, 0, 0);
    public ColorRand colorRand;
    public ParticleAttach attachedParticles;
    public FaderObj fader;
    public StraightObj straightLine;
    public SliderObj slider;
}
