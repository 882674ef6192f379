/*
 * Each physics step clears zero or upward vertical velocity, so the rigidbody only falls.
 */
using UnityEngine;

public partial class NoUpward : MonoBehaviour
{
	void FixedUpdate ()
	{
	    if (transform.rigidbody.velocity.y >= 0)
	    {
	        transform.rigidbody.velocity = new Vector3(transform.rigidbody.velocity.x, 0, transform.rigidbody.velocity.z);
	    }		
	}
}
