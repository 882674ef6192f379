/*
 * Replaces gravity with a random push. It first restores the spawner's gravity and optionally
 * zeroes each axis. It then adds a uniform random value between min and max to each axis, and may
 * flip its sign.
 */
using UnityEngine;

[System.Serializable]
public class RandomWind : Effect
{
	public Vector2 windMax = Vector2.zero;
	
	public Vector2 windMin = Vector2.zero;
	
	public bool overrideX = true;
	
	public bool overrideY = false;
	
	public bool flipX = true;
	
	public bool flipY = false;
	
	public override void Do()
	{
		(GameObject.Find("GameManager").GetComponent("GameManager") as GameManager).GetSpawner().RestoreGravity();
		Vector3 grav = Physics.gravity;
		if(overrideX) 
		{
			grav[0] = 0;
		}
		// Random.value in [0,1] maps linearly onto [windMin, windMax]; e.g. min -2, max 4 and a
		// value of 0.5 add 1.
		grav[0] += Random.value * (windMax[0] - windMin[0]) + windMin[0];
		if(overrideY)
		{
			grav[1] = 0;
		}
		grav[1] += Random.value * (windMax[1] - windMin[1]) + windMin[1];

		// Each enabled flip happens with roughly even odds, only when a fresh random value exceeds
		// 0.5.
		if(flipX && !(Random.value <= 0.5f)) 
		{
			grav[0] *= -1;
		}	
		if(flipY && !(Random.value <= 0.5f)) 
		{
			grav[1] *= -1;
		}		
		Physics.gravity = grav;
	}
}
