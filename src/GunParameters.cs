using System;

[Serializable]
public class GunParameters
{
	public float FireRate = 1f;
	
	public int LightBulletCost = 2;
	
	public float LightFireRate = 0.1f;
	
	/// <summary>
	/// Unlike LightBulletCost, this cost is a float, so fractional values fit.
	/// </summary>
	public float HeavyBulletCost = 10f;
	
	public float HeavyFireRate = 0.5f;
}
