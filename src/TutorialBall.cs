/*
 * A scripted tutorial ball. On Awake it registers with the TutorialManager on the "GameManager"
 * object and waits paused. When unpaused, Update moves it to endPosition and keeps it there by
 * zeroing its velocity. Once holding, leaving a contact with a wide enough object marks it hit and
 * launches it, after which Update stops steering it. OnDisable resets it for reuse.
 */
using UnityEngine;

[System.Serializable]
public class TutorialBall : MonoBehaviour {
	
	public Vector3 startPosition;
	public Vector3 endPosition;
	public float postHitXMin;
	public float transitTime;
	public bool fadeOnContact = false;
	public bool wasHit = false;	
	public bool pause = true;

    public TutorialBall() {
       pause = true;
    }
	
	public virtual void Awake ()
    {
		((GameObject.Find("GameManager").GetComponent("TutorialManager") as TutorialManager)).RegisterBall(gameObject);
		pause = true;		
	}

	public float lifeTime = 0;
	public float minObjScale = 0;
	
	public virtual bool Holding ()
    {
		// True once lifeTime reaches transitTime, at once if transitTime is 0.
		return !(lifeTime < transitTime);
	}
	
	/// <summary>
	/// Until it is hit, and while the tutorial is on, the ball does not fall: it waits at startPosition
	/// while paused, then travels to endPosition over transitTime and holds there.
	/// </summary>
	public virtual void Update ()
    {
		if(wasHit || PreviewLabs.PlayerPrefs.GetInt("TutorialOn") == 0) return;
		if(!pause) lifeTime += Time.deltaTime;
		// Lerp clamps its fraction at 1, so the ball stays at endPosition after the transit.
		transform.position = Vector3.Lerp(startPosition, endPosition, lifeTime / transitTime);
		rigidbody.velocity = Vector3.zero;
	}
	
	public virtual void  OnDisable ()
    {
		wasHit = false;
		pause = true;
		lifeTime = 0;
		minObjScale = 0;
	}
	
	private bool madeInvisible = false;

	public virtual void  OnCollisionEnter (Collision collisionInfo)
    {
		// Cancels bounces while the ball waits at its end point.
		if(!wasHit && Holding()) rigidbody.velocity = Vector3.zero;
	}
	
	public virtual void  OnCollisionExit (Collision collisionInfo)
    {
		if(wasHit || pause || !Holding()) return;
		// Objects narrower than minObjScale times pixelRatio do not count as a hit.
		if(collisionInfo.gameObject.transform.localScale.x < minObjScale * GameManager.pixelRatio()) return;
		
		wasHit = true;
		
		if(rigidbody.velocity.x == 0)
        {
			Vector3 velocity = rigidbody.velocity;
			// Pushes the ball opposite to the relative velocity: at ratio 1, a relative x of 3
			// gives x −50, and y is set to 10 against the relative y.
			velocity.x = (GameManager.pixelRatio() * 50) * -Mathf.Sign(collisionInfo.relativeVelocity.x);
			rigidbody.velocity = velocity;
			velocity = rigidbody.velocity;
			velocity.y = GameManager.pixelRatio() * 10 * -Mathf.Sign(collisionInfo.relativeVelocity.y);
			rigidbody.velocity = velocity;
		}
		else
        {
			Vector3 velocity = rigidbody.velocity;
			// The product reduces to pixelRatio × 50, such as 100 at ratio 2, because the current
			// x cancels out.
			velocity.x = rigidbody.velocity.x * ((GameManager.pixelRatio() * 50) / rigidbody.velocity.x);
			rigidbody.velocity = velocity;
		}
	}

}
