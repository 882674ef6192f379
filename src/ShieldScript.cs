/*
 * Runs a layered shield, with ShieldLayer holding each ring's maximum radius, spin rate and
 * instance. Start spawns one inactive ring per layer, each with a ShieldPieceScript that calls
 * SendHit. Activate switches them on, and Update grows each active ring by 1% a frame up to its
 * screen-scaled radius while spinning it. Rings at index shieldsActive or above shrink until scale
 * 1 and are hidden, so each hit drops the highest-index remaining ring. TurnOff collapses them all
 * faster.
 */
using UnityEngine;

[System.Serializable]
public class ShieldLayer
{
	
	public float MaxRadius;

	
	public float rotation;

	public GameObject shield;
	
}


[System.Serializable]
public class ShieldScript : MonoBehaviour
{

	public GameObject ShieldComponent;

	public ShieldLayer[] shields;

	public float ScaleSpeed = 100;

	public bool alwaysBubble;
	
	public GameObject gm;

	private bool respawn;

	public float restoreTimer;

	private LevelSelectScreen levelSystem;
	
	private float pixelRatio;
	
	private bool activated;
	
	/// <summary>
	/// Rings with an index below this stay up; hits and TurnOff lower it, and Activate restores it
	/// to the layer count.
	/// </summary>
	private int shieldsActive;
	
	private bool speedClose;

	private int lastFrame;
	
	public void Register(LevelSelectScreen lss)
	{
		levelSystem = lss;
	}

	public void Start()
	{
		pixelRatio = GameManager.pixelRatio();
		int shieldLength = shields.Length;
		int i = 0;
		for(i = 0; i < shieldLength; i++)
		{
			// Each ring sits 46 scaled units above this object, with depth stepped per layer by (i
			// + 0.9) times the screen ratio.
			shields[i].shield = Instantiate(ShieldComponent, this.gameObject.transform.position + new Vector3(0, 46 * GameManager.pixelRatio(), (i + -0.1f + 1.0f) * GameManager.pixelRatio()), Quaternion.identity) as GameObject;
			shields[i].shield.transform.localScale = new Vector3(1, 1, 1) * this.gameObject.transform.localScale.x;
			shields[i].shield.active = false;
			ShieldPieceScript piece = shields[i].shield.AddComponent("ShieldPieceScript") as ShieldPieceScript;
			piece.Register(this);
		}
		activated = false;
	}
	
	public void SendHit()
	{
		lastFrame = Time.frameCount;
		// Stamps the frame, drops the highest remaining ring, and notifies the level screen only
		// if one was registered.
		shieldsActive--;
		if(levelSystem)
			levelSystem.ShieldHit();
	}
	
	public void Activate()
	{
		speedClose = false;
		int shieldLength = shields.Length;
		for(int i = 0; i < shieldLength; i++)
		{
			shields[i].shield.active = true;
			// Only dropped rings are reset to base size and spin; still-active ones keep their
			// grown size.
			if(i >= shieldsActive)
			{
				shields[i].shield.transform.localScale = new Vector3(1, 1, 1) * this.gameObject.transform.localScale.x;
				shields[i].shield.rigidbody.angularVelocity = new Vector3(0, 0, shields[i].rotation);
			}
		}
		shieldsActive = shieldLength;
		activated = true;
	}
	
	public void TurnOff()
	{
		shieldsActive = 0;
		// Makes Update shrink rings by 5% rather than 1% a frame.
		speedClose = true;
	}
	
	public void Deactivate()
	{
		if(!activated)
			return;
		int shieldLength = shields.Length;
		
		// Resets and hides every ring at once and sets the count back to full, so a later Activate
		// leaves their reset size alone.
		shieldsActive = shieldLength;
		for(int i = 0; i < shieldLength; i++)
		{
			shields[i].shield.transform.localScale = new Vector3(1, 1, 1) * this.gameObject.transform.localScale.x;
			shields[i].shield.rigidbody.angularVelocity = new Vector3(0, 0, shields[i].rotation);
			shields[i].shield.active = false;
		}
		activated = false;
	}
	
	public void Update()
	{
		if(!activated)
			return;
		int shieldLength = shields.Length;
		for(int i = 0; i < shieldLength; i++)
		{
			if(shields[i].shield.active && i < shieldsActive)
			{	
				float MaxRadius = shields[i].MaxRadius * pixelRatio;
				// Growth is 1% per frame, then clamped; e.g. a maximum of 3 at ratio 1 is reached
				// from 1 in about 111 frames.
				if(shields[i].shield.transform.localScale[0] < MaxRadius)
				{
					shields[i].shield.transform.localScale = shields[i].shield.transform.localScale * 1.01f;
					if(shields[i].shield.transform.localScale[0] > MaxRadius)
					{
						shields[i].shield.transform.localScale = new Vector3(MaxRadius, MaxRadius, MaxRadius);
					}
					
	
				}
				if(i == 0)
				{
					// With alwaysBubble, the first ring is held at a fixed 180-degree angle
					// instead of spinning.
					if(alwaysBubble)
					{
						shields[i].shield.transform.rotation = Quaternion.Euler(0, 0, 180);
					}
					else
					{
						shields[i].shield.rigidbody.angularVelocity = new Vector3(0, 0, shields[i].rotation);
					}
				}
				else
				{
					shields[i].shield.rigidbody.angularVelocity = new Vector3(0, 0, shields[i].rotation);
				}
			}
			else if(shields[i].shield.transform.localScale[0] > 1 && shields[i].shield.active)
			{	
				shields[i].shield.transform.localScale = shields[i].shield.transform.localScale * (speedClose ? 0.95f : 0.99f);
				if(shields[i].shield.transform.localScale[0] <= 1)
				{
					shields[i].shield.active = false;
				}
			}
		}
	}
}
