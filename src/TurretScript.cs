/*
 * Raises a turret to its firing height, then lowers it after a hit from above. While not hit,
 * Update slides it up to 20 ratio units above the bottom reference and sets canFire on arrival. A
 * collision during firing sets wasHit. Update then slides it down to 41 units below that
 * reference, clears wasHit and deactivates the gun.
 */
using UnityEngine;
using System;

[System.Serializable]
public class TurretScript : MonoBehaviour {
	
	public bool canFire;	
	public bool wasHit;
	private bool kill;
	
	public virtual void Update () {
		
		if(wasHit == false)
		{			
			if(gameObject.transform.position.y < 0 - Screen.height + 20 * GameManager.pixelRatio())
			{
				// Dividing by timeScale undoes slow motion on the scaled deltaTime: at timeScale
				// 0.5 the turret still moves about 72 units per real second; the 0.001 avoids
				// dividing by zero.
				float newPos = gameObject.transform.position.y + Time.deltaTime * 72 / (Time.timeScale + 0.001f);
				Vector3 objPos = gameObject.transform.position;
				objPos.y = newPos;
				gameObject.transform.position = objPos;
			
				if(gameObject.transform.position.y > 0 - Screen.height + 20 * GameManager.pixelRatio()) 
				{
					// Snaps to the exact height so overshoot from a large frame step is removed.
					newPos = 0 - Screen.height + 20 * GameManager.pixelRatio();
					objPos = gameObject.transform.position;
					objPos.y = newPos;
					gameObject.transform.position = objPos;
					canFire = true;
				}
				
			}	
		}
		else
		{
			if(gameObject.transform.position.y > 0 - Screen.height - 41 * GameManager.pixelRatio())
			{	
				float newPos = gameObject.transform.position.y - Time.deltaTime * 72 / (Time.timeScale + 0.001f);
				Vector3 objPos = gameObject.transform.position;
				objPos.y = newPos;
				gameObject.transform.position = objPos;
			
				if(gameObject.transform.position.y < 0 - Screen.height - 41 * GameManager.pixelRatio()) 
				{
					newPos = 0 - Screen.height - 41 * GameManager.pixelRatio();
					objPos = gameObject.transform.position;
					objPos.y = newPos;
					gameObject.transform.position = objPos;
					wasHit = false;
					(gameObject.GetComponent("GunScript") as GunScript).Deactivate();
				}
			}			
		}
	}
	
	public virtual void OnCollisionEnter(Collision collisionInfo) {
		
		// Reset for each collision; only this collision's contacts decide.
		kill = false;
        foreach(ContactPoint contact in collisionInfo.contacts)
        {
			if(contact.point.y < transform.position.y) continue;
            kill = true;
        }
		
		// Only a contact at or above the centre in this collision fells a firing turret.
		if(kill && canFire) 
		{
			wasHit = true; 
			canFire = false;
		}

	}
	

}
