/*
 * Adds a fixed acceleration vector to the attached rigidbody's velocity on every physics step, and
 * does nothing while the object has no rigidbody.
 */
using UnityEngine;

[System.Serializable]
public class Accelerate : MonoBehaviour {

	public Vector3 Acceleration;

	public Accelerate() {}
	
	virtual public void FixedUpdate () {
		
		if(rigidbody) {
			rigidbody.velocity += Acceleration * Time.deltaTime * Time.timeScale;
		}
	}
	
	virtual	public void SetAcceleration(Vector3 acceleration) {
		
		Acceleration = acceleration;
	}
	
	virtual	public void SetAcceleration(Vector2 acceleration) {
		
		Acceleration = new Vector3(acceleration.x, acceleration.y, 0);
	}
	
}
