/*
 * Serializable data record for one theme's slide: images, name, position, leaderboard, flag and
 * cost.
 */
using UnityEngine;
using System;


[System.Serializable]
public class ThemeSlide{
	
	public Texture2D image;
	
	public Texture2D themeLabel;
	
	public String themeName;
	
	public int themeIndex;
	
	public String themeLeaderboard;
	
	public bool themeFull;
	
	public int cost;
}
