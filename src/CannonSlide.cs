/*
 * Serializable record bundling a cannon object with its image, cost, description and index.
 */
using UnityEngine;

[System.Serializable]
public class CannonSlide
{
	public Texture2D image;
	
	public int cost;
	
	public string description;
	
	public int index;
	
	public GameObject cannon;
}
