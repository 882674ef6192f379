/*
 * Achievement unlocked when a stored integer counter, named by prefString, reaches a target. With
 * percent below 100 it reports each time the counter passes another step of valueInstance, adding
 * percent to the stored progress per report. At 100 or more it reports once the counter reaches
 * value. UpdateTime skips its first call after creation and checks on every call after that;
 * CheckAchievement runs the same check on game over.
 */
using UnityEngine;

[System.Serializable]
public class CountAchievement : Achievement {
	
	//Need to create a PrevLab.PlayerPref with the prefString to make this work.
	public string prefString;
	
	public int value;
	
	public int consecutiveCount;
	
	public bool show = false;
	
	public int currentValue;
	
	/// <summary>
	/// Becomes true after the first UpdateTime call and is never cleared, so only that very first
	/// call is skipped.
	/// </summary>
	bool checkedLastFrame = false;
	
	
	public float currValue;
		
	public int valueInstance;
	
	
	
	override public void Reset() {
		
		
		if(reset) PreviewLabs.PlayerPrefs.SetInt(prefString, 0);
		wasReported = false;
		
		if(percent < 100) {
			// Example: value 50 and percent 10 give a step of 5, so the counter reports at 5, 10,
			// 15 and so on.
			valueInstance = (int)((value * 1.0F / 100.0F) * percent);
		} else {
			valueInstance = value;
		}
		
			// The first threshold is one step above a stored float keyed by gameCenterID plus the
			// player's alias, or plus "System" when no player is authenticated.
			if(GameCenterBinding.isPlayerAuthenticated())
		currValue = PreviewLabs.PlayerPrefs.GetFloat(gameCenterID + GameCenterBinding.playerAlias()) + valueInstance;
			else
		currValue = PreviewLabs.PlayerPrefs.GetFloat(gameCenterID + "System") + valueInstance;
			
		
		setup = true;
		
	}
	
	override public void UpdateTime(float _currentTime, float _currentScore) {
		

		if (!checkedLastFrame) {
			
			checkedLastFrame = true;
			
		} else {

			if(show)
				currentValue = PreviewLabs.PlayerPrefs.GetInt(prefString);
			
			if(percent < 100) {
				if(PreviewLabs.PlayerPrefs.GetInt(prefString) >= currValue) {
					Report();
					// Raising the threshold by one step means each step reports once, even though
					// UpdateTime checks on every call.
					currValue += valueInstance;
				}
			} else {
				if(PreviewLabs.PlayerPrefs.GetInt(prefString) >= valueInstance) {
					if(reset && !GameCenterBinding.isPlayerAuthenticated()) PreviewLabs.PlayerPrefs.SetInt(prefString, valueInstance -1);
					Report();
				} 
				
			}
			
			
		
				
		
		}
		
		
		
	}
	
	override public void CheckAchievement() {
		
		if(percent < 100) {
			if(PreviewLabs.PlayerPrefs.GetInt(prefString) >= currValue) {
				Report();
				currValue += valueInstance;
			}
		} else {
			if(PreviewLabs.PlayerPrefs.GetInt(prefString) >= valueInstance) { Report(); }
			
			
		}
			
		
	}
}
