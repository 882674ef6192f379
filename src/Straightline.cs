/*
 * Moves a rigidbody at a fixed speed with gravity off, steers it away from whatever it touches,
 * and turns its up axis toward its direction of travel. Start or Setup launches it in one fixed
 * direction, the collision callbacks replace that direction, and Update restores the speed and
 * clears spin every frame.
 */
using UnityEngine;
using System;

public class Straightline : MonoBehaviour {
	
	public float newAngle;
	public float speed = 50;
	
	public Vector3 newUp;
	
	public void Start () {
		rigidbody.useGravity = false;

		newAngle = -90;
		Vector3 newDirection = new Vector3(Mathf.Sin(newAngle),Mathf.Cos(newAngle),0f);
		newDirection.Normalize();
		newUp = newDirection;
		
		rigidbody.velocity = newDirection * speed;
		
		// Zero bounciness with the Minimum combine leaves rebounds to the collision callbacks
		// rather than the physics material.
		collider.material.bounciness = 0;
		collider.material.bounceCombine = PhysicMaterialCombine.Minimum;
	}
	
	/// <summary>
	/// Same launch as Start, with the speed set first.
	/// </summary>
	public void Setup (float _speed) {
		speed = _speed;
		rigidbody.useGravity = false;

		newAngle = -90;
		Vector3 newDirection = new Vector3(Mathf.Sin(newAngle),Mathf.Cos(newAngle),0f);
		newDirection.Normalize();
		newUp = newDirection;
		
		rigidbody.velocity = newDirection * speed;
		
		collider.material.bounciness = 0;
		collider.material.bounceCombine = PhysicMaterialCombine.Minimum;
	}
	
	//Redirect on Contact
	public void OnCollisionExit(Collision collision) {
		// Once the object has fallen a full screen height below zero, contacts no longer redirect
		// it; nor does a parting that reports no contact points.
		if (this.transform.position.y < 0 - Screen.height || collision.contacts.Length == 0)
			return;
		Vector3 collisionNormal = Vector3.zero;
		// Only the last contact point counts, and the direction points from it to this object's
		// position.
		foreach (ContactPoint contact in collision.contacts)
			collisionNormal = this.gameObject.transform.position - contact.point;
		
		// Zeroing z keeps the motion in the XY plane.
		collisionNormal.z = 0;
		collisionNormal.Normalize();
		
		rigidbody.angularVelocity = Vector3.zero;
		rigidbody.velocity = collisionNormal * speed;
		newUp = collisionNormal;
	}
	
	public void OnCollisionStay(Collision collision) {
		if (this.transform.position.y < 0 - Screen.height)
			return;
		Vector3 collisionNormal = Vector3.zero;
		// This runs on every frame of contact, so the object keeps being pushed away while it
		// stays touching.
		foreach (ContactPoint contact in collision.contacts)
			collisionNormal = this.gameObject.transform.position - contact.point;
		
		collisionNormal.z = 0;
		collisionNormal.Normalize();
		
		rigidbody.angularVelocity = Vector3.zero;
		rigidbody.velocity = collisionNormal * speed;
		newUp = collisionNormal;
	}
	
	public void Update () {
		
		//Constant Speed
		Vector3 velocity = rigidbody.velocity;
		// Renormalizing each frame holds the speed constant after any physics change; a zero
		// velocity stays zero.
		velocity.Normalize();
		rigidbody.velocity = velocity * speed;
		
		//No Other Rotation
		rigidbody.angularVelocity = Vector3.zero;
		
		//Face Direction
		bool upPerpendicular = Vector3.Dot(this.transform.up, newUp) == 0;
		
		// Turns only when newUp leans more than 0.1 toward either side of the right axis, or when
		// up is exactly perpendicular to it; each frame moves up 20% of the way.
		if (Vector3.Dot(this.transform.right, newUp) > .1f || upPerpendicular) {
			this.transform.up = Vector3.Lerp(this.transform.up,newUp,0.2f);
		
		} else if (Vector3.Dot(this.transform.right, newUp) < -.1f) {
			this.transform.up = Vector3.Lerp(this.transform.up,newUp,0.2f);
		
		}
	}
}
