/*
 * Spawns a copy of a particle-system prefab at the object's position on Start. Every frame the
 * copy follows the object, turned either with the object or by its velocity. Emitter sizes and
 * velocities are scaled by the object's x scale at start, and rescaled by the ratio to the last
 * seen scale whenever it changes. The copy is enabled and disabled with the object and destroyed
 * with it.
 */
using UnityEngine;

[System.Serializable]
public class AttachParticleSystem : MonoBehaviour {
	
	public GameObject system;
	public bool rotate;
	/// <summary>
	/// Last x scale applied to the instance; Update divides the new scale by it to get the rescale
	/// ratio.
	/// </summary>
	float scale;

	GameObject instance;
	
	virtual public void Start () {
		
		
		scale = gameObject.transform.localScale.x;
		if(!instance) {
			// Without `rotate` the copy starts unrotated, and Update then sets its rotation from
			// the rigidbody's velocity.
			instance = Instantiate(system, gameObject.transform.position, rotate ? gameObject.transform.rotation : Quaternion.identity) as GameObject;
		}
		
		instance.transform.localScale = instance.transform.localScale * scale;
		
		Vector3 localScale = instance.transform.localScale;
		// z is pinned to 1, so only x and y follow the object's scale.
		localScale.z = 1;
		instance.transform.localScale = localScale;
		
		foreach(Transform child in instance.transform) {
			Component[] emitters = child.GetComponents(typeof(ParticleEmitter));
			foreach(var emitter in emitters) {
				ParticleEmitter p = emitter as ParticleEmitter;
				p.minSize = p.minSize * scale;
				p.maxSize = p.maxSize * scale;
				p.worldVelocity = p.worldVelocity * scale;
				p.localVelocity = p.localVelocity * scale;
				p.rndVelocity = p.rndVelocity * scale;
			}
		}
	}
	
	virtual public void SetParams(GameObject _system, bool _rotate) {
		
		system = _system;
		rotate = _rotate;
	}
	
	virtual public void OnDestroy() {
		
		Destroy(instance);
		instance = null;
	}
	
	virtual public void OnDisable() {
						
		// The copy is disabled only when the owning object itself went inactive, not when just
		// this component was disabled.
		if(!gameObject.active && instance) instance.SetActiveRecursively(false);
		
	}
	
	virtual public void OnEnable() {
		
		
		if(gameObject.active && instance) instance.SetActiveRecursively(true);
		
	}
	
		
	virtual public void Update () {


		instance.transform.position = gameObject.transform.position;
		if(rotate) instance.transform.rotation = gameObject.transform.rotation;
		else {
		
		// This branch needs a rigidbody; the angle is taken from the arccosine of the normalized
		// velocity's y component.
		Vector3 velocity = gameObject.rigidbody.velocity.normalized;
				
		instance.transform.rotation = Quaternion.Euler(0, 0, Mathf.Acos(velocity.y) * 57.32484F - 180);
		}


		if(scale != gameObject.transform.localScale.x) {
			
			float newScale = (gameObject.transform.localScale.x);
			// Example: a scale going from 2 to 3 gives a ratio of 1.5, so emitter sizes and
			// velocities grow by half again.
			float ratioScale = newScale / scale;			
			
			instance.transform.localScale = instance.transform.localScale * ratioScale;
			Vector3 localScale = instance.transform.localScale;
			localScale.z = 1;
			instance.transform.localScale = localScale;
			
			foreach(Transform child in instance.transform) {
				Component[] emitters = child.GetComponents(typeof(ParticleEmitter));
				foreach(var emitter in emitters) {
					ParticleEmitter p = emitter as ParticleEmitter;
					p.minSize = p.minSize * ratioScale;
					p.maxSize = p.maxSize * ratioScale;
					p.worldVelocity = p.worldVelocity * ratioScale;
					p.localVelocity = p.localVelocity * ratioScale;
					p.rndVelocity = p.rndVelocity * ratioScale;
				}
			}
			
			scale = newScale;
			
		}
		
	}
}
