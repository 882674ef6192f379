/*
 * On the first hit by an object on the Bullet's layer, tints this object green, turns a downward
 * motion upward, and then pushes it against gravity at fifty times its strength on every physics
 * step.
 */
using UnityEngine;

public class SwitchToUpward : MonoBehaviour {
	
	public GameObject Bullet;
	
	public bool WasHit;
	
	public void OnCollisionEnter(Collision collision) {
		if (collision.gameObject.layer == Bullet.layer && !WasHit) {
		WasHit = true;
		Color hitColor = renderer.material.color;
		hitColor.g = 1f;
		renderer.material.color = hitColor;
		if (rigidbody.velocity.y < 0){
			Vector3 velocity = rigidbody.velocity;
			velocity.y = rigidbody.velocity.y * -1;
			rigidbody.velocity = velocity;
		}
		}
	}
	
	//Then, simulates gravity upwards
	public void FixedUpdate () {
		if(WasHit)
				rigidbody.velocity = rigidbody.velocity + (-50 * Physics.gravity * Time.deltaTime);
	}
}
