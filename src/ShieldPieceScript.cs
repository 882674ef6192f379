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
		// Each exit counts as one hit that uses up a shield layer.
		shield.SendHit();
	}
	
	public void Repulse(GameObject _gameObject)
	{
		GameObject o = _gameObject;
		Vector3 vector = o.transform.position - this.gameObject.transform.position;
		Vector2 dirVec = new Vector2(vector.x, vector.y);
		// The push is away from the piece's centre and divided by mass, so heavier bullets deflect
		// less.
		o.rigidbody.velocity = o.rigidbody.velocity + (Vector3)(dirVec * 10 / o.rigidbody.mass);
	}
	
}
