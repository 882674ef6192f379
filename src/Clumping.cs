/*
 * When this object, while visible, hits another object that also carries this component, a new
 * hinge joint is added that links the two within ±90 degrees.
 */
using UnityEngine;

[System.Serializable]
public class Clumping : MonoBehaviour {
	
	public Color normalColor;
	public Color activeColor;
	public float breakingTorque;
	
	virtual public void OnCollisionEnter(Collision collision) {
			
		
		if(collision.gameObject.GetComponent("Clumping") != null && gameObject.renderer.isVisible) {
		
		HingeJoint j = gameObject.AddComponent("HingeJoint") as HingeJoint;

		j.connectedBody = collision.gameObject.rigidbody;
		
		
		// JointLimits is a struct copy, so it must be assigned back to j.limits or the edits have
		// no effect.
		JointLimits limits = j.limits;
		limits.min = -90;
		limits.minBounce = 0;
		limits.max = 90;
		limits.maxBounce = 90;
		j.limits = limits;
		
		}
	
	}
	
	virtual public void SetClumpingScript(Color _normal, Color _active, float _break) {
		
		normalColor = _normal;
		activeColor = _active;
		breakingTorque = _break;
	}
}
