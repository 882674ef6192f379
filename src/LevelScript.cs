/*
 * Component that lets a level prefab carry its Level data.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;

[Serializable]
public class LevelScript : MonoBehaviour
{
	public Level level;
}
