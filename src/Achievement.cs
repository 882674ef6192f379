/*
 * Base achievement component. DisplayItem pairs a caption with an icon. Achievement adds `percent`
 * to a stored progress float keyed by openFeintID's string form, and unlocks once that total
 * reaches 100. On unlock it submits the achievement, logs an event and pushes its DisplayItem onto
 * the display stack given by RegisterDisplay. UpdateTime and CheckAchievement are empty hooks for
 * subclasses.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityScript.Lang;

[System.Serializable]
public class DisplayItem  {
	
	public string text;
	public Texture2D image;
	
}


[System.Serializable]
public class Achievement : MonoBehaviour  {
	
	public bool onGameOver;
	public string gameCenterID = "";
	public int openFeintID;
	
	/// <summary>
	/// Progress added per report; with the default of 1, it takes 100 reports to unlock.
	/// </summary>
	public float percent = 1;
	
	public bool constant;
	
	public DisplayItem displayItem = null;
	Array displayStack = null;
	
	/// <summary>
	/// Set on unlock so later Report calls return at once until Reset clears it.
	/// </summary>
	public bool wasReported;
	
	public bool reset;
	public bool setup;
	
	virtual public void UpdateTime(float currentTime, float currentScore) {
		
		
	}
	
	virtual public void RegisterDisplay(Array _disp) {displayStack = _disp; }
	
	virtual public void Reset() { wasReported = false; }
	
	virtual public void Report() {
		
		if(wasReported) { return; }
		
		
		if(PreviewLabs.PlayerPrefs.GetInt("OpenFeintEnabled") == 1 && OpenFeintFacade.GetInstance().isUserLoggedIn()) {
		
			float current = PreviewLabs.PlayerPrefs.GetFloat(openFeintID.ToString());		
			
			
			
			// A stored total already at 100 or more means the unlock has happened, so nothing is
			// added or pushed.
			if(current >= 100) { return; }
			
			// Example: with percent 25 and a stored 75, the stored value becomes 100 and the
			// unlock branch below runs.
			PreviewLabs.PlayerPrefs.SetFloat(openFeintID.ToString(), percent + current);
		
			if(percent + current >= 100) {
			
				OpenFeintFacade.GetInstance().SubmitAchievement(openFeintID);
				
				Dictionary<string, string> eventParams = new Dictionary<string, string>();
				eventParams.Add("Achievement", displayItem.text);
				
				FlurryBinding.logEventWithParameters("Unlocked Achievement", eventParams, false);
				
				displayStack.Push(displayItem);
				
				wasReported = true;
			}

		}
	}
	virtual public void CheckAchievement() {
				
		
	}

	virtual public void Main() { }

}
