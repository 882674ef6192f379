/*
 * Serializable grid-layout values; Rows and Columns start at one, so an unedited instance is a
 * one-by-one grid.
 */
using System;

[Serializable]
public class FormationSettings
{
    public bool Clump;
    public float FormationScaleOffset = 0;
    public int Rows = 1;
    public int Columns = 1;
    public int RandomRows;
    public int RandomColumns;
    public float ScaleRows;
    public float ScaleColumns;
}
