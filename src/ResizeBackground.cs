/*
 * Sizes a background quad to its texture's pixel dimensions, then on the next Update multiplies
 * that by screen width times 2.1 over texture width, once. Resize resets the size with a
 * five-pixel margin and rearms that one-time scaling.
 */
using UnityEngine;

[System.Serializable]
public class ResizeBackground : MonoBehaviour
{
	private int oldX;
	
	private int oldY;
	
	private bool updated = false;
	
	public void Start()
	{
		oldX = renderer.sharedMaterial.mainTexture.width;
		Vector3 scale = this.transform.localScale;
		scale.x = oldX;
		this.transform.localScale = scale;
		oldY = renderer.sharedMaterial.mainTexture.height;
		scale = this.transform.localScale;
		scale.y = oldY;
		this.transform.localScale = scale;
	}
	
	public void Update()
	{
		if(updated) return;
		// E.g. a 1024-wide screen and a 512-wide texture multiply the scale by 1024 * 2.1 / 512 =
		// 4.2.
		this.transform.localScale = this.transform.localScale * (Screen.width * 2.1f / renderer.sharedMaterial.mainTexture.width);
		updated = true;
	}
	
	public void Resize()
	{
		oldX = renderer.sharedMaterial.mainTexture.width + 5;
		Vector3 scale = this.transform.localScale;
		scale.x = oldX;
		this.transform.localScale = scale;
		oldY = renderer.sharedMaterial.mainTexture.height + 5;
		scale = this.transform.localScale;
		scale.y = oldY;
		this.transform.localScale = scale;
		scale = this.transform.localScale;
		scale.z = 1;
		this.transform.localScale = scale;
		// Clearing the flag makes the next Update apply the screen-width multiplier again to the
		// fresh size.
		updated = false;
	}
}
