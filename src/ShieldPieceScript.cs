/*
 * Added to each shield ring by ShieldScript. It pushes colliding bodies away from the ring's
 * centre while touching and again on separation, and reports each separation to the owning shield
 * as a hit.
 */
using UnityEngine;

[System.Serializable]
public class ShieldPieceScript : MonoBehaviour
{
	private ShieldScript shield;
	
	public void Register(ShieldScript _shield)
	{
		shield = _shield;
	}
	
	public void OnCollisionStay(Collision collisionInfo)
	{
		Repulse(collisionInfo.gameObject);
	}
	
	public void OnCollisionExit(Collision collisionInfo)
	{
		Repulse(collisionInfo.gameObject);
		shield.SendHit();
	}
	
	public void Repulse(GameObject _gameObject)
	{
		Vector3 vector = _gameObject.transform.position - this.gameObject.transform.position;
		Vector2 dirVec = new Vector2(vector.x, vector.y);
		// The push is the offset from the centre times 10 over the body's mass, so heavier or
		// closer bodies gain less speed.
		_gameObject.rigidbody.velocity = _gameObject.rigidbody.velocity + (Vector3)(dirVec * 10 / _gameObject.rigidbody.mass);
	}
	
}
