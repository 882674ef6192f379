/*
 * Applies a level's gravity and sets the GameManager's spawner, or its default when Spawner is
 * unset.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;

[Serializable]
public class Level
{
	public Vector3 Gravity;
	public GameObject Spawner;

		public virtual void LoadLevel (GameManager gm)
		{
			Physics.gravity = Gravity;
			if(Spawner)
				gm.SetSpawner(Spawner);
			else
				gm.DefaultSpawner();
		}
}
