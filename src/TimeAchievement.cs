/*
 * Reports an achievement once the time since markedTime reaches TimeToWin, or with lessThan once
 * it is at most TimeToWin, optionally gated by a stored integer preference. UpdateTime tests on
 * each call during play, skipping its first call after Reset and any call during the tutorial or
 * when onGameOver is set. CheckAchievement counts consecutive qualifying runs, then applies the
 * same time and preference tests. When the gate fails with wipe set, the timer restarts at
 * currentTime and the target value is stored.
 */
using UnityEngine;
using PreviewLabs;

[System.Serializable]
public class TimeAchievement : Achievement {

	public float TimeToWin = 999.99f;
	/// <summary>
	/// Reporting requires consecutive to be at least consecutiveCount.
	/// </summary>
	public int consecutive;
	
	//current time of the character alive
	public float currentTime;
	//points to the timer where the timer started. You can make more than just survival modes by simply subtracting a float current time from this mark, 
	//and control conditions!
	public float markedTime;
	//if the character has lasted through multiple gameovers
	public int consecutiveCount;
	
	public bool lessThan;
	
	//checks preference before checking
	[System.Serializable]
	public class CheckPreference {
		public bool check;
		public string prefString;
		public int value;
		public bool greaterThan;
		public bool lessThan;
		public bool wipe;
		public bool show;
		public int currentValue;
	}
	public CheckPreference checkPreference;
	
	/// <summary>
	/// This counts the UpdateTime calls that reach the preference gate.
	/// </summary>
	public int alive;
	
	/// <summary>
	/// Clearing checkedLastFrame makes the next UpdateTime call only re-arm, so the first time
	/// sample after a reset is ignored.
	/// </summary>
	public override void Reset() {
		markedTime				= 0;
		wasReported				= false;
		checkedLastFrame		= false;
	}
	
	public override void UpdateTime(float _currentTime, float _currentScore) {
		if(!checkedLastFrame)		{
			checkedLastFrame	= true;
			return;	
		}
		
		if(PreviewLabs.PlayerPrefs.GetInt("TutorialOn") == 1) return;
		
		currentTime = _currentTime;
		
		// Without a gate, the call ends unless both conditions hold; for example, TimeToWin 60,
		// markedTime 10 and currentTime 65 give 55, which is short. With a gate, it always
		// proceeds to the gate.
		if(onGameOver) return;
		
		//reset consecutive, checks if time is too far from the mark
		if(consecutive < consecutiveCount 
		|| (!lessThan ? currentTime - markedTime < TimeToWin : currentTime - markedTime > TimeToWin)) 
		if(!checkPreference.check) 
		return;
		
		//MIN VALUE placement
		if(checkPreference.check) {
			alive = alive + 1;
			if(checkPreference.show) 
				checkPreference.currentValue		= PreviewLabs.PlayerPrefs.GetInt(checkPreference.prefString);
			if(checkPreference.greaterThan) {
				// For example, greaterThan with value 5 fails when the stored value is 5 or less.
				if(PreviewLabs.PlayerPrefs.GetInt(checkPreference.prefString) <= checkPreference.value) {
					if(checkPreference.wipe) {
						markedTime		= currentTime;
						PreviewLabs.PlayerPrefs.SetInt(checkPreference.prefString, checkPreference.value);
					}
					return;
				}
			} else if(checkPreference.lessThan) {
				if(PreviewLabs.PlayerPrefs.GetInt(checkPreference.prefString) >= checkPreference.value) {
					if(checkPreference.wipe) {
						markedTime		= currentTime;
						PreviewLabs.PlayerPrefs.SetInt(checkPreference.prefString, checkPreference.value);
					}
					return;
				}
			} else if(PreviewLabs.PlayerPrefs.GetInt(checkPreference.prefString) != checkPreference.value) {
				if(checkPreference.wipe) {
					markedTime		= currentTime;
					PreviewLabs.PlayerPrefs.SetInt(checkPreference.prefString, checkPreference.value);
				}
				return;
			} 
		}
		
		// The gated path skipped these conditions above, so they are tested again here.
		if(consecutive >= consecutiveCount)
		if(!lessThan ? currentTime - markedTime >= TimeToWin : currentTime - markedTime <= TimeToWin) {
			Report();
		}
	}
	
	
	private bool	reported;
	private bool checkedLastFrame;
	
	//used to check achievement without score
	public override void CheckAchievement() {
		if(PreviewLabs.PlayerPrefs.GetInt("TutorialOn") == 1) return;
		
		
		// This uses the raw currentTime and ignores markedTime, and any run at or below TimeToWin
		// resets the count to 0.
		if(currentTime > TimeToWin) {
			consecutiveCount		= consecutiveCount + 1;
		} else consecutiveCount = 0;
		
		if(consecutive >= consecutiveCount)
		if(!lessThan ? currentTime - markedTime >= TimeToWin : currentTime - markedTime <= TimeToWin) {
			
			// Here the gate is tested only after the time condition holds.
			if(checkPreference.check) 
			if(checkPreference.greaterThan) {
				if(PreviewLabs.PlayerPrefs.GetInt(checkPreference.prefString) <= checkPreference.value) {
					if(checkPreference.wipe) {
						markedTime		= currentTime;
						PreviewLabs.PlayerPrefs.SetInt(checkPreference.prefString, checkPreference.value);
					}
					return;
				}
			} else if(checkPreference.lessThan) {
				if(PreviewLabs.PlayerPrefs.GetInt(checkPreference.prefString) >= checkPreference.value) {
					if(checkPreference.wipe) {
						markedTime		= currentTime;
						PreviewLabs.PlayerPrefs.SetInt(checkPreference.prefString, checkPreference.value);
					}
					return;
				}
			} else if(PreviewLabs.PlayerPrefs.GetInt(checkPreference.prefString) != checkPreference.value) {
				if(checkPreference.wipe) {
					markedTime		= currentTime;
					PreviewLabs.PlayerPrefs.SetInt(checkPreference.prefString, checkPreference.value);
				}
				return;
			} 
			
			Report();
		}
	}
	
	
	#region BOILERPLATE CODE
	
	// Use this for initialization
	public override void Main() {
	}
	#endregion
}
