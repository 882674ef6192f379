/*
 * Serializable data holders: a caption and description pair, and text fragments with flags
 * choosing whether points, difficulty and level appear.
 */
using UnityEngine;
using System;

using UnityScript.Lang;

[Serializable]
public class FacebookText
{
    public string caption;
    public string description;
}

[Serializable]
public class PointString
{
    public string beforePoints;
    public string beforeDifficulty;
    public string beforeLevel;
    public string end;
    public bool showPoints;
    public bool showDifficulty;
    public bool showLevel;
}
