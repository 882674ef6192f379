/*
 * Each physics step, rigidbodies within pullRadius, scaled by pixelRatio, are pulled toward this
 * object with a quadratic falloff. Bodies whose near edge comes inside killRadius are slowed and
 * shrunk 10% per step. Once below 0.05 scale, their hinge joints are destroyed and they are
 * deactivated. Its own layer is set at Start.
 */
using UnityEngine;

public class Vortex : MonoBehaviour {
	public float pullRadius = 200f;
	public float killRadius = 32f;
	public float strength = 50f;
	
	public void Start(){
		gameObject.layer = LayerMask.NameToLayer("CollideNone");
	}
	
	public void FixedUpdate(){
		var thisPos = transform.position;
		var colliders = Physics.OverlapSphere(thisPos, pullRadius * GameManager.pixelRatio());
		var length = colliders.Length;
		var i = 0;
		
		Vector3 dir;
		float mag;
		for(i=0;i<length;i++){
			
			if(gameObject == colliders[i].gameObject)
				continue;
			
			if(colliders[i].gameObject.rigidbody==null)
				continue;
				
			dir = transform.position - (colliders[i].transform.position);
			mag = dir.magnitude;
			
			// Half of localScale.x is used as the body's radius.
			if(mag - (colliders[i].gameObject.transform.localScale.x * 0.5f) < killRadius * GameManager.pixelRatio()){
				colliders[i].gameObject.rigidbody.velocity *= 0.8f;
				colliders[i].gameObject.transform.localScale *= 0.9f;
				if(colliders[i].gameObject.transform.localScale.x < 0.05f){
					var joints = colliders[i].gameObject.GetComponents(typeof(HingeJoint));
					var joint =0;
					for(joint=0; joint < joints.Length; joint++)
						Destroy(joints[joint]);
					colliders[i].gameObject.active = false;
				}
			}
			
			if(colliders[i].gameObject.rigidbody && mag > 0){
				// At half of pullRadius, distProp is 0.5, so a quarter of strength is added. The
				// mag>0 check avoids normalizing a zero vector.
				var distProp = Mathf.Lerp(1,0,mag / (pullRadius * GameManager.pixelRatio()));
				dir = dir.normalized * strength * GameManager.pixelRatio() * distProp * distProp;
				colliders[i].gameObject.rigidbody.velocity = colliders[i].gameObject.rigidbody.velocity + dir;
			}
		}
	}
}
