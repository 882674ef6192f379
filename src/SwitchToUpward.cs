using UnityEngine;

public class SwitchToUpward : MonoBehaviour {
	
	public GameObject Bullet;
	
	public bool WasHit;
	
	public void OnCollisionEnter(Collision collision) {
		// WasHit makes the hit only count once per object.
		if (collision.gameObject.layer == Bullet.layer && !WasHit) {
		WasHit = true;
		Color hitColor = renderer.material.color;
		hitColor.g = 1f;
		renderer.material.color = hitColor;
		if (rigidbody.velocity.y < 0){
			float tGVelocity = rigidbody.velocity.y * -1;
			Vector3 velIncrement = rigidbody.velocity;
			velIncrement.y = tGVelocity;
			rigidbody.velocity = velIncrement;
		}
		}
	}
	
	//Then, simulates gravity upwards
	public void FixedUpdate () {
		if(WasHit)
				rigidbody.velocity = rigidbody.velocity + (-50 * Physics.gravity * Time.deltaTime);
	}
}
