/*
 * Ends the game when a collision touches the upper part of this object, and counts which named
 * obstacle caused it in stored prefs. While not hit, Update raises the object to a resting line
 * near the screen bottom, fades the ammo object in and sets canFire on arrival. Once wasHit is
 * set, it fades the ammo out and sinks below that line, then clears wasHit and deactivates
 * GunScript. RegisterManager supplies the GameManager object.
 */
using UnityEngine;

[System.Serializable]
public class ContactKill : MonoBehaviour {
	
	public bool	kill = false;
	
	public GameObject gm;
	public GameObject ammo;
	
	bool flashOn;
	
	public string[] ObjNames;
	
	
	public float upDownSpeed;
	public float ammoAlpha;
	
	private GunScript gunScript;
	public bool canFire;
	
	public bool wasHit;
	
	 public ContactKill() {
		 upDownSpeed = 72;
		
		}

	virtual public void OnCollisionEnter (Collision collisionInfo) {
		

		kill = false;

		foreach (ContactPoint contact in collisionInfo.contacts) {
		
		
			// Contacts lower than a third of the x scale below the centre don't count; e.g. at y 0
			// with scale 30, only contacts at y ≥ -9.9 kill.
			if (contact.point.y < gameObject.transform.position.y - gameObject.transform.localScale.x * 0.33F)
				continue;
						
			kill = true;
		}
		
		if(kill) {
			
			// While the MoonWarning pref is 0, only deaths from an object named Moon count, and
			// only while MoonDestroyed is 0; from the second such death on, ShowMoonWarning is set
			// to 1.
			if(PreviewLabs.PlayerPrefs.GetInt("MoonWarning") == 0) {
				if(collisionInfo.collider.gameObject.name == "Moon" && PreviewLabs.PlayerPrefs.GetInt("MoonDestroyed") == 0) {
					
					Debug.Log("Killed by the moon");
					
					PreviewLabs.PlayerPrefs.SetInt("KilledByMoon", PreviewLabs.PlayerPrefs.GetInt("KilledByMoon") + 1);
					
					if(PreviewLabs.PlayerPrefs.GetInt("KilledByMoon") > 1) {
						Debug.Log("Should show moon message");
						PreviewLabs.PlayerPrefs.SetInt("ShowMoonWarning", 1);
					}
				}
			} else {
			// Otherwise each matching name in ObjNames increments its own KilledBy<name> counter.
			foreach(var name in ObjNames) { 
						
						if(name == collisionInfo.collider.gameObject.name) {
						
						PreviewLabs.PlayerPrefs.SetInt("KilledBy" + name, PreviewLabs.PlayerPrefs.GetInt("KilledBy" + name) + 1);
						}
			}

			}
	
		
		
		if(gm != null && (gm.GetComponent("GameManager") as GameManager).IsPlaying())  (gm.GetComponent("GameManager") as GameManager).SetGameOver();
		
		}
	}
	
	virtual public void RegisterManager(GameObject _gm) {
		// Ignored unless the object has a GameManager component, so gm keeps its previous value.
		if(_gm.GetComponent("GameManager") != null)
		gm = _gm;
	}
	
	virtual public void Update() {

		if(!wasHit) {		
			if(ammoAlpha < 1) {
			ammoAlpha += Time.deltaTime * 3;
			if(ammoAlpha > 1) ammoAlpha = 1;
			
			Color color = ammo.renderer.sharedMaterial.color;
			color.a = ammoAlpha;
			
			ammo.renderer.sharedMaterial.color = color;
			}
		// Resting line is -Screen.height + 10 × pixelRatio. Dividing by timeScale + 0.002 offsets
		// the scaled deltaTime, so the rise keeps near real-time speed in slow motion and still
		// divides by a non-zero value at timeScale 0.
		if(gameObject.transform.position.y < -Screen.height + 10 * GameManager.pixelRatio()) {
			
			
			
			Vector3 pos = gameObject.transform.position;
			pos.y += Time.deltaTime * upDownSpeed / (Time.timeScale + 0.002F);
			gameObject.transform.position = pos;
			 
			
			// Snaps to the line once past it; canFire stays false while rising and turns true on
			// arrival.
			if(gameObject.transform.position.y > -Screen.height + 10 * GameManager.pixelRatio()) {
				pos = gameObject.transform.position;
				pos.y = -Screen.height + 10 * GameManager.pixelRatio();
				gameObject.transform.position = pos;
				
				canFire = true;
			}
			else
				canFire = false;
		}
		
		}
		else {
			
			if(ammoAlpha > 0) {
			// Ammo fades out at 10 per second, against 3 per second when fading in.
			ammoAlpha -= Time.deltaTime * 10;
			if(ammoAlpha < 0) ammoAlpha = 0;
			
			Color color = ammo.renderer.sharedMaterial.color;
			color.a = ammoAlpha;
			
			ammo.renderer.sharedMaterial.color = color;
			}
			
				// Sinks to -Screen.height - 36 × pixelRatio, 36 × pixelRatio below the screen
				// bottom.
				if(gameObject.transform.position.y > -Screen.height - 36 * GameManager.pixelRatio()) {
						
			
			
			Vector3 pos = gameObject.transform.position;
			pos.y -= Time.deltaTime * upDownSpeed / (Time.timeScale + 0.001F);
			gameObject.transform.position = pos; 
			
			if(gameObject.transform.position.y <= -Screen.height - 36 * GameManager.pixelRatio()) {
				pos = gameObject.transform.position;
				pos.y = -Screen.height - 36 * GameManager.pixelRatio();
				gameObject.transform.position = pos;
				
				// Clearing wasHit ends the hit sequence, so the next frame starts rising back
				// toward the resting line.
				wasHit = false;
				
				(gameObject.GetComponent("GunScript") as GunScript).Deactivate();
			}
			}
		}
		
	}
	
	virtual public void Main() { gunScript = GetComponent("GunScript") as GunScript; }
}
