/*
 * Holds the scene's AchievementSystem and exposes it statically by finding the object named
 * GameManager and reading this component from it.
 */
using UnityEngine;

[System.Serializable]
public class AchievementManager : MonoBehaviour  {

	public AchievementSystem achievementSystem;
	
	virtual public void Start() {
	
	
	}
	
	static public AchievementSystem GetAchievementSystem() {
		
		AchievementManager am = GameObject.Find("GameManager").GetComponent("AchievementManager") as AchievementManager;

		return am.achievementSystem;
	}

}
