/*
 * Holds a Spawner's settings as a component on a GameObject.
 */
using UnityEngine;

public class SpawnSystem : MonoBehaviour {
	
	public Spawner spawner;
}
