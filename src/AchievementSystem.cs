/*
 * Drives the achievement list and the banner that announces unlocks. Setup builds the list once
 * from globalAchievements and hands one shared display stack to each achievement. Update is called
 * every frame: it ticks one achievement per call in round-robin order, then pops a queued
 * DisplayItem and slides the text, icon and background in sideways and back out. CheckGameOver
 * runs the game-over checks and submits the rounded time as a score, and Draw renders the three
 * banner parts.
 */
using UnityEngine;
using UnityScript.Lang;


[System.Serializable]
public class AchievementSystem {
	
	public GameObject[] globalAchievements;
	
	/// <summary>
	/// Untyped list of Achievement instances; it stays null until the first Setup, which is how
	/// Setup tells a first call from later ones.
	/// </summary>
	public Array achievements;
	public float currentTime;
	public float currentScore;
	
	/// <summary>
	/// Deferred clear: the next Update call empties the list and zeroes numAchievements after
	/// running that call's achievement check.
	/// </summary>
	public bool clearFlag;
	
	public MessageDisplay achievementText;
	public MessageDisplay achievementIcon;
	public MessageDisplay achievementBack;
	
	
	public bool displayShowing;
	
	public GameObject textInstance;
	
	/// <summary>
	/// Banner positions captured in Setup; each frame the positions are rebuilt as orig +
	/// achievementOffset + (defaultOffset, 0).
	/// </summary>
	Vector2 achievementTextOrig;
	Vector2 achievementIconOrig;
	Vector2 achievementBackOrig;
		
	int numAchievements;
	public bool showAchievement = false;
	
	public float achievementWait = 3;
		
	public Array displayStack = null;
	
	public int stackSize;
	
	/// <summary>
	/// Seconds the current banner has been shown; below achievementWait it slides in, after that it
	/// slides out.
	/// </summary>
	public float achievementShowTimer = 0;
	public Vector2 achievementOffset;
	public float defaultOffset;
	
	/// <summary>
	/// Round-robin index, so only one achievement is updated per Update call.
	/// </summary>
	public int currAchievement = 0;
	
	public bool   testDisplay;
	public bool   testAchievements;
	
	public string name;
	
	virtual public void AddAchievement(Achievement _achievement) {
		
		achievements.Add(_achievement);
	}
	
	virtual public void ClearAchievements() {
		
		clearFlag = true;
	}

	virtual public void Setup(Array _achievements) {


		

		int i;
		// First call only; later calls skip this block and just re-reset the flagged achievements
		// below.
		if(achievements == null) {
			
			displayStack = new Array();
				
			achievements = new Array();
			
			achievementText.SetSkin(null, textInstance, GameObject.Find("GameManager").GetComponent("GameManager") as GameManager);
			achievementText.fadeIn();
			achievementText.edit = true;
			
			achievementTextOrig = achievementText.position;
			
			achievementIcon.SetSkin(null, textInstance, GameObject.Find("GameManager").GetComponent("GameManager") as GameManager);
			achievementIcon.fadeIn();
			achievementIcon.edit = true;
			
			achievementIconOrig = achievementIcon.position;
			
			
			achievementBack.SetSkin(null, textInstance, GameObject.Find("GameManager").GetComponent("GameManager") as GameManager);
			achievementBack.fadeIn();
			achievementBack.edit = true;
			
			achievementBackOrig = achievementBack.position;
			
			// Example: on a 960-pixel-wide screen with a pixelRatio of 2, all three banner parts
			// are pushed right by 720 units.
			defaultOffset = (Screen.width * 1.5F) / GameManager.pixelRatio();
			
			achievementText.position = achievementTextOrig + achievementOffset + new Vector2(defaultOffset, 0);
			achievementIcon.position = achievementIconOrig + achievementOffset +  new Vector2(defaultOffset, 0);
			achievementBack.position = achievementBackOrig + achievementOffset +  new Vector2(defaultOffset, 0);
			
			if(globalAchievements != null) {
				 for(i = 0; i < globalAchievements.Length; i++) {
					AddAchievement(globalAchievements[i].GetComponent("Achievement") as Achievement);
				}
			}
						
			numAchievements = achievements.length;
			
			for(i = 0; i < numAchievements; i++) {
								
								
				// Each achievement gets the same displayStack, so any unlock queues into the
				// banner that Update shows. testDisplay queues every item at once, and
				// testAchievements forces a report.
				if(achievements[i] != null) {
					(achievements[i] as Achievement).Reset();
					(achievements[i] as Achievement).RegisterDisplay(displayStack);
					if(testDisplay) {displayStack.Push((achievements[i] as Achievement).displayItem);}
						if(testAchievements) {(achievements[i] as Achievement).Report();}
				}
			}
			
						
		}
		
		// Runs on every Setup call, so achievements with `reset` set are re-armed each time.
		numAchievements = achievements.length;
		for(i = 0; i < numAchievements; i++) {
			if(achievements[i] != null && (achievements[i] as Achievement).reset) {
				(achievements[i] as Achievement).Reset();
			}
		}
		
		
		showAchievement = false;
	}
	
	virtual public void Update(float _time, float _score, bool playing) {
					
				// Wraps the index: with 3 achievements, successive calls check 0, 1, 2, 0 and so
				// on.
				if(currAchievement >= numAchievements) { currAchievement = 0; }
				// An empty list has nothing to check.
				if(numAchievements > 0 && achievements[currAchievement] != null) {
				
					// While not playing, only achievements marked constant keep updating.
					if((!playing && (achievements[currAchievement] as Achievement).constant) || playing) {
						(achievements[currAchievement] as Achievement).UpdateTime(_time, _score);
					}
				}
	
	
		currAchievement++;
		
		if(clearFlag) { achievements.Clear(); numAchievements = 0; }
				
		currentTime = _time;
		currentScore = _score;
				
				
		
		// Idle state: take one queued item. Array.Pop removes the last one pushed, so queued
		// unlocks show newest first.
		if(!showAchievement && achievementShowTimer <= 0) {
			if(displayStack.length > 0) {
				DisplayItem item = displayStack.Pop() as DisplayItem;
				
				achievementText.text = item.text;
				
				achievementIcon.SetTexture(item.image);
				
				showAchievement = true;
			}	
		} else {
		if(showAchievement || achievementShowTimer > 0) {
				
			if(achievementShowTimer < achievementWait) { 
				
				achievementShowTimer += Time.deltaTime;
				
				// Slide distance grows with caption length at 11 units per character; a
				// 20-character caption targets x = -230.
				float refLength = (achievementText.text.Length) * 11;
								
				// Each frame moves 5% of the remaining gap, and stops once x passes -refLength,
				// because the target lies 10 units beyond it.
				if(achievementOffset.x > -refLength) 
				achievementOffset.x = Mathf.Lerp(achievementOffset.x, (-refLength - 10), 0.05F);
			} else {
				// After achievementWait seconds the offset lerps toward +50, so x crosses 0 in
				// finite time; reaching 0 ends the display and resets the timer.
				if(achievementOffset.x < 0) 
				achievementOffset.x = Mathf.Lerp(achievementOffset.x, 50, 0.05F);
				else {
					achievementOffset.x = 0;
					showAchievement = false;
					achievementShowTimer = 0;
				}
			}
			
			
			achievementText.Update();
			
			achievementText.position = achievementTextOrig + achievementOffset + new Vector2(defaultOffset, 0);
				
			
			achievementIcon.Update();
			
			achievementIcon.position = achievementIconOrig + achievementOffset + new Vector2(defaultOffset, 0);
		
			
			achievementBack.Update();
			
			achievementBack.position = achievementBackOrig + achievementOffset + new Vector2(defaultOffset, 0);
			
							
		}
		
		}
		
		stackSize = displayStack.length;
		
	
		
	}
	
	virtual public void CheckGameOver() {
		
		int i = 0;
		
		int num = achievements.length;
		for(i = 0; i < num; i++) {
			
			if(achievements[i] != null && (achievements[i] as Achievement).onGameOver) { (achievements[i] as Achievement).CheckAchievement(); }
		}
	
		// The score submitted is the last time passed to Update, rounded to the nearest whole
		// number.
		int roundTime = Mathf.RoundToInt(currentTime);

			
		if(PreviewLabs.PlayerPrefs.GetInt("OpenFeintEnabled") == 1 && OpenFeintFacade.GetInstance().isUserLoggedIn())
		OpenFeintFacade.GetInstance().SubmitScore(PreviewLabs.PlayerPrefs.GetString("LeaderboardOF"), roundTime);

		

	}
		
	virtual public void Draw() {

				

		achievementBack.Draw();
		achievementText.Draw();
		achievementIcon.Draw();
				
	}
	
}
