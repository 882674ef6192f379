/*
 * Runs the level-select carousel and the per-level result banners for level mode, which it detects
 * by a stored "Level" preference equal to 1. Setup spawns three background objects, and
 * RecalculateActiveWorlds builds a ring of unlocked worlds, keeping the current, next and previous
 * worlds and their textures in step. Swipes or the NextTheme button set change, so Update calls
 * UpdateMenuChange each frame to slide toward one side before ChangeWorld or PreviousWorld rotates
 * the ring. Counters fed by ShotFired, ShieldHit and play time give the score that LevelCompleted
 * computes and OnGUI animates, pays into "Points" and follows with NextLevel. gm and themeSystem
 * come from Main and must be set before Setup, Update or OnGUI run.
 */
using UnityEngine;
using PreviewLabs;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class LevelSelectScreen : MonoBehaviour {

	public GameObject Background;
	public Texture2D Button;
	public Texture2D levelLabel;
	public Texture2D completeLabel;
	public Texture2D failedLabel;
	public Texture2D[] numbers;
	public GameObject blankPopup;
	/// <summary>
	/// Start sets this to width over 960; DrawLabel recomputes it capped at 1, so the score label
	/// uses whatever value the last DrawLabel left.
	/// </summary>
	float pixelRatio;

	public int StartWorld;
	public World CurrWorld;
	public World NextWorld;
	public World PrevWorld;
	public World[] Worlds;
	
	public UnityScript.Lang.Array ActiveWorlds;
	
	public float ButtonPadding;
	/// <summary>
	/// Carousel slide in 480-unit space, eased toward -480 (next) or 480 (previous) while change is
	/// set, and back to 0 once the world switches; OnGUI doubles it for its 960-wide layout.
	/// </summary>
	public float xOffset;
	
	public GUIStyle[] skin;
	/// <summary>
	/// Chosen in Start from screen width: under 250 pixels gives 0, under 500 gives 1, otherwise 2.
	/// </summary>
	int skinIndex;
	
	/// <summary>
	/// Opacity of the world menu, raised in Update while not playing and lowered otherwise;
	/// LevelCompleted drops it to 0 at once.
	/// </summary>
	public float levelAlpha;
	/// <summary>
	/// Seconds since the result banner began; values above 30 start the fade-out, and NextLevel,
	/// Reload and Clear put it back to 0.
	/// </summary>
	public float levelPostTimer;
	public float levelPostAlpha;
	public float levelPostScoreAlpha;
	public float levelPostOffset;
	public bool levelCompleted;
	/// <summary>
	/// While change is set, Update drives UpdateMenuChange each frame; next picks the direction,
	/// with true moving to the following world.
	/// </summary>
	bool next = true;
	bool change;
	/// <summary>
	/// Start of the current touch; an x of -999 marks that no drag is in progress.
	/// </summary>
	Vector2 firstTouch;
	Vector2 lastTouch;
	
	float levelTime;
	
	/// <summary>
	/// Background copies: bg0 shows the current world, bg1 the next and bg2 the previous, resting
	/// at x 0, +2 and -2 screen widths.
	/// </summary>
	public GameObject bg0;
	public GameObject bg1;
	public GameObject bg2;
	
	GameManager gm;
	ThemeSystem themeSystem;
	ThemeUI themeUI;
	
	/// <summary>
	/// Position of CurrWorld within ActiveWorlds, not within Worlds.
	/// </summary>
	public int currWorldIndex;
	public int nextWorldIndex;
	public int prevWorldindex;
	
	int shotsFired;
	int shieldHits;
	string scoreString = string.Empty;
	string displayScoreString = string.Empty;
	/// <summary>
	/// Seconds the score count-up lasts: score over 200 with integer division, so 230 gives 1, and
	/// any score under 200 gives 0 and shows the final value at once.
	/// </summary>
	int scoreTimeDiv;
	
	public int score;
	
	Color GUIcolor = Color.black;
	
	public void Awake() {
		useGUILayout = false;
	}
	
	// Use this for initialization
	public void Start () {
		// Half of width/480, so a 960-pixel-wide screen gives 1.
		pixelRatio = Screen.width/480f * 0.5f;
		
		if(Screen.width < 250)
			skinIndex = 0;
		else if(Screen.width < 500)
			skinIndex = 1;
		else
			skinIndex = 2;
		
		// Level mode builds its world carousel once the scene starts.
		if(PlayerPrefs.GetInt("Level") == 1)
			Setup();
	}

	public void SetColor(Color _color) {
		GUIcolor = _color;
	}
	
	public void ShotFired() {
		shotsFired++;
	}
	
	public void ShieldHit() {
		shieldHits++;
	}
	
	public bool IsLevelComplete() {
		return levelCompleted;
	}
	
	public void RecalculateActiveWorlds() {
		
		// Only worlds whose theme has a nonzero "ThemeUnlocked" flag under its theme name join the
		// ring, kept in Worlds order.
		ActiveWorlds = new UnityScript.Lang.Array();
		for(int i = 0; i < Worlds.Length; i++) {
			if (PlayerPrefs.GetInt("ThemeUnlocked" + ((themeSystem.Themes[Worlds[i].themeIndex] as GameObject).GetComponent("ThemeScript") as ThemeScript).theme.Name) != 0) {
				ActiveWorlds.Add(Worlds[i]);
			}
		}
		
		// With no unlocked world, the current and neighbouring worlds stay as they were.
		if(ActiveWorlds.length == 0)
			return;
		
		// Mathf.Repeat wraps the stored index into range: with three active worlds, 5 becomes 2
		// and -1 becomes 2.
		currWorldIndex = (int)Mathf.Repeat(currWorldIndex,ActiveWorlds.length);
		
		CurrWorld = ActiveWorlds[currWorldIndex] as World;
	
		// Neighbours wrap around the ring: with three worlds and current 0, next is 1 and previous
		// 2; with one world all three are the same World, set up three times.
		nextWorldIndex = (currWorldIndex+1) % ActiveWorlds.length;
		int prevWorldIndex = ((currWorldIndex+ActiveWorlds.length)-1) % ActiveWorlds.length;
		
		NextWorld = ActiveWorlds[nextWorldIndex] as World;
		PrevWorld = ActiveWorlds[prevWorldIndex] as World;
		
		CurrWorld.RegisterGameManager(gm);
		CurrWorld.Setup();
		
		NextWorld.RegisterGameManager(gm);
		NextWorld.Setup();
			
		PrevWorld.RegisterGameManager(gm);
		PrevWorld.Setup();
	
		// Resetting the touch sentinel makes the next touch begin a fresh drag.
		firstTouch = new Vector2(-999,-999);
		
		// Textures are assigned only once Setup has created the backgrounds and level mode is on.
		if (bg0 != null) {
			if (PlayerPrefs.GetInt("Level") == 1) {
				bg0.renderer.material.mainTexture = themeSystem.GetTexture(CurrWorld.themeIndex,Background);
				bg1.renderer.material.mainTexture = themeSystem.GetTexture(NextWorld.themeIndex,Background);
				bg2.renderer.material.mainTexture = themeSystem.GetTexture(PrevWorld.themeIndex,Background);
				themeSystem.SelectTheme(CurrWorld.themeIndex);
			}
		}
	}
	
	public void Setup () {
		// StartWorld holds the ring index ChangeWorld last stored, wrapped here by the size of
		// Worlds.
		currWorldIndex = StartWorld % Worlds.Length;
		// Each Setup makes new background instances; Clear destroys them, and Update calls Clear
		// when level mode is left.
		bg0 = Instantiate(Background,new Vector3(0,0,400),Quaternion.identity) as GameObject;
		bg1 = Instantiate(Background,new Vector3(Screen.width*2,0,400),Quaternion.identity) as GameObject;
		bg2 = Instantiate(Background,new Vector3(-Screen.width*2,0,400),Quaternion.identity) as GameObject;
		
		xVel = 0f;
		
		RecalculateActiveWorlds();
	}
	
	public void Clear() {
		Destroy(bg0);
		Destroy(bg1);
		Destroy(bg2);
		bg0 = null;
		bg1 = null;
		bg2 = null;
		
		levelCompleted = false;
		
		score = 0;
		levelTime = 0;
		shotsFired = 0;
		shieldHits = 0;
		// A null scoreString makes the game-over branch of OnGUI rebuild the text from the
		// counters.
		scoreString = null;
		
		levelPostTimer = 0f;
	}
	
	public void LevelCompleted() {
		// Guard so progress is saved only once per completion; the points are paid when the banner
		// starts (OnGUI).
		if(levelCompleted) return;
		
		levelCompleted = true;
		
		// Saves the next level index for this world's theme, so finishing level 0 stores 1.
		PlayerPrefs.SetInt("World"+CurrWorld.themeIndex+"Level",CurrWorld.currLevelIndex+1);
		
		levelAlpha = 0f;
		
		// Time raises the score while hits and shots lower it: 30 s, 1 hit and 20 shots give 300 -
		// 50 - 20 = 230.
		score = Mathf.RoundToInt( levelTime*10 - shieldHits*50 - shotsFired );

		scoreString = "Fired : " + shotsFired + " Hit : " + shieldHits + " Score: ";
		scoreTimeDiv = Mathf.RoundToInt((float)(score/200));
	}
	
	public void OnGUI() {
		
		// Failed banner: runs on each GUI event while the game is over in level mode, advancing
		// its timer by frame time.
		if(gm.IsGameOver() && PlayerPrefs.GetInt("Level") == 1) {
			levelPostTimer += Time.deltaTime;
			Color tempFadeColor = GUI.color;
			tempFadeColor.a = 1;
			GUI.color = tempFadeColor;
			
			if(scoreString == null) {
				scoreString = "Fired : " + shotsFired + " Hit : " + shieldHits + " Score: ";
				scoreTimeDiv = Mathf.RoundToInt((float)(score/200));
			}
				
			
			// Centres the banner in a 960-unit layout that DrawLabel scales to the screen.
			float levelTextX = ( 960-(levelLabel.width+failedLabel.width-150) )*0.5f;

			
			// Over the first two seconds the banner fades in and rises from 150 to 100; score
			// alpha goes from -1 to 1, so it stays invisible for the first second.
			if(levelPostTimer < 2f) {
				levelPostAlpha = Mathf.Lerp(0f,1f,levelPostTimer/2f);
				levelPostOffset = Mathf.Lerp(150,100,levelPostTimer/2f);
				levelPostScoreAlpha = Mathf.Lerp(-1f,1f,levelPostTimer/2f);
			}
			
			if(levelPostTimer < scoreTimeDiv)
				displayScoreString = scoreString + (Mathf.RoundToInt( Mathf.Lerp(0,score,levelPostTimer/(float)scoreTimeDiv)));
			
				Color tempColor = GUI.color;
				tempColor.a = levelPostAlpha;
				GUI.color = tempColor;
				
				DrawLabel(levelLabel,levelTextX,levelPostOffset,1,false,false);
				DrawLabel(numbers[CurrWorld.currLevelIndex],levelTextX+levelLabel.width*0.9f,levelPostOffset,1,false,false);
				DrawLabel(failedLabel,levelTextX+levelLabel.width+90,levelPostOffset,1,false,false);
				
		}
		else if(levelCompleted && gm.IsPlaying()) {
			
			// While any collider overlaps the sphere at (0, screen height, 0) with a radius of a
			// quarter screen width, and the banner has not begun, the score keeps being recomputed
			// and the banner waits.
			if( ( Physics.OverlapSphere(new Vector3(0,Screen.height,0), Screen.width/4).Length > 0) && levelPostTimer <= 0 ) {
				score = Mathf.RoundToInt( levelTime*10 - shieldHits*50 - shotsFired );
			}
			else {
				// Only the banner's first frame, with the timer still 0, adds the score to the
				// saved Points total.
				if(levelPostTimer <= 0)
					PlayerPrefs.SetInt("Points",PlayerPrefs.GetInt("Points")+score);
				levelPostTimer += Time.deltaTime;
			
				if(levelPostTimer < 2f) {
					levelPostAlpha = Mathf.Lerp(0f,1f,levelPostTimer/2f);
					levelPostOffset = Mathf.Lerp(150,100,levelPostTimer/2f);
					levelPostScoreAlpha = Mathf.Lerp(-1f,1f,levelPostTimer/2f);
				}
				
				// A tap anywhere after five seconds skips to the fade-out by jumping the timer to
				// 30.
				if(GUI.Button(new Rect(0,0,Screen.width,Screen.height),null as Texture2D, skin[skinIndex])) {
					if(levelPostTimer > 5f)
						levelPostTimer = 30f;
				}
				
				// After 30 seconds the banner drifts up 30 units per second and fades at 0.5 per
				// second; at zero opacity NextLevel runs and resets the timer.
				if(levelPostTimer > 30f) {
					levelPostOffset -= 30*Time.deltaTime;
					levelPostAlpha = levelPostAlpha - Time.deltaTime*0.5f;
					if(levelPostAlpha <= 0)
						NextLevel();
				}
			
				// The score counts up from 0 over scoreTimeDiv seconds, then shows its full value.
				if(levelPostTimer > scoreTimeDiv )
					displayScoreString = scoreString + score;
				if(levelPostTimer < scoreTimeDiv)
					displayScoreString = scoreString + (Mathf.RoundToInt( Mathf.Lerp(0,score,levelPostTimer/(float)scoreTimeDiv)));
			
				float levelTextX = ( 960-(levelLabel.width+completeLabel.width) )*0.5f;
				
				Color tempColor = GUI.color;
				tempColor.a = levelPostAlpha;
				GUI.color = tempColor;

				DrawLabel(levelLabel,levelTextX,levelPostOffset,1,false,false);
				DrawLabel(numbers[CurrWorld.currLevelIndex],levelTextX+levelLabel.width*0.9f,levelPostOffset,1,false,false);
				DrawLabel(completeLabel,levelTextX+levelLabel.width+50,levelPostOffset,1,false,false);
	
				
				// Score text takes the colour from SetColor, with alpha the product of both fades.
				GUI.color = GUIcolor;
		
				Color tempScoreColor = GUI.color;
				tempScoreColor.a = levelPostScoreAlpha*levelPostAlpha;
				GUI.color = tempScoreColor;
				
				// A zero-size rect at screen centre, so the text's placement around that point is
				// left to the skin style.
				GUI.Label(new Rect(Screen.width/2,(levelPostOffset+200)*pixelRatio,0,0),displayScoreString,skin[skinIndex]);
			}
			
		}
		
		
		// The world menu draws unless play is under way with the menu fully faded, and only in
		// level mode outside the theme menu; it is skipped once the game is over.
		if(!(gm.IsPlaying() && levelAlpha == 0) && (PlayerPrefs.GetInt("ThemeMenu") != 1 && PlayerPrefs.GetInt("Level") != 0) ) {
			if(gm.IsGameOver())
				return;
		
			Color tempColor = GUI.color;
			tempColor.a = levelAlpha;
			GUI.color = tempColor;
			
			// Draw returns the chosen level index, or -1; xOffset is doubled to match the 960-unit
			// layout.
			int chosenIndex = CurrWorld.Draw(Button, ButtonPadding, skin[skinIndex], xOffset*2); 
			if(chosenIndex > -1) {
					// Picking a level while idle resets the counters and banner, centres this
					// object and starts play; a pick during play returns before the neighbours are
					// drawn.
					if(!gm.IsPlaying()) {
						levelCompleted = false;
						score = 0;
						levelTime = 0;
						shotsFired = 0;
						shieldHits = 0;
						SetPositionX(this.gameObject, 0);
						levelPostTimer = 0;
						gm.Play();
					}
					else {
						return;
					}
			}
			NextWorld.DrawSecondary(Button, ButtonPadding, skin[skinIndex], xOffset*2);
			// The previous world is drawn one layout width, 960 units, left of the current one.
			PrevWorld.Draw(Button, ButtonPadding, skin[skinIndex], xOffset*2 - 960);
			
		}
	}
	
	public void Reload() {
		// Leaves the menu opacity and banner offset as they are, clearing only counters and the
		// banner fade.
		CurrWorld.Reload();
		
		levelPostAlpha = 0;
		
		levelCompleted = false;
		levelPostTimer = 0;
		score = 0;
		levelTime = 0;
		shieldHits = 0;
		shotsFired = 0;
	}
	
	public void NextLevel() {
		
		levelPostAlpha = 0f;
		
		levelCompleted = false;
		levelPostTimer = 0;
		score = 0;
		levelTime = 0;
		shieldHits = 0;
		shotsFired = 0;
		
		SetPositionX(this.gameObject, 0);
		
		// When CurrWorld.NextLevel returns false, the game manager is reset.
		if(!CurrWorld.NextLevel())
			gm.Reset();
	}
	
	public void DrawLabel(Texture2D image, float x, float y, float scale, bool bottom, bool right) {
		// Coordinates use a 960-wide layout: on a 480-pixel screen the ratio is 0.5, so x 100
		// draws at 50, and screens wider than 960 draw at native size.
		pixelRatio = Screen.width/480f * 0.5f;
		if(pixelRatio > 1)
			pixelRatio = 1;
		
			x *= pixelRatio;
			y *= pixelRatio;
		
		float width = image.width*scale*pixelRatio;
		float height = image.height*scale*pixelRatio;
		
		// bottom and right measure y and x from the far edge, after scaling.
		if(bottom)
			y = Screen.height-(height+y);
		if(right)
			x = Screen.width-(width+x);
		
		GUI.Label(new Rect(x,y,width,height),image);
	}
	
	/// <summary>
	/// Changes only x, keeping y and z.
	/// </summary>
	void SetPositionX(GameObject target, float x) {
		Vector3 position = target.transform.position;
		position.x = x;
		target.transform.position = position;
	}
	
	// Update is called once per frame
	
	float xVel;
	public void Update () {
		float diff = 0;
		
		if(PlayerPrefs.GetInt("Level") == 1) {
			// levelTime counts only playing frames and feeds the score.
			if(gm.IsPlaying())
				levelTime += Time.deltaTime;
			
			if(Input.GetButtonDown("NextTheme")) {
				change = true;
				next = true;
			}

				// Swipes are read only while idle in the menu, with no shop or theme menu open and
				// no slide under way.
				if(Input.touchCount > 0 && !change && !gm.IsPlaying() && !gm.IsGameOver() && PlayerPrefs.GetInt("ShopMenu") == 0 && PlayerPrefs.GetInt("ThemeMenu") == 0) {
					Vector3 currPos = Input.touches[0].position;
					diff = 0;
					
					if(firstTouch.x == -999) {
						firstTouch = currPos;
						lastTouch = firstTouch;
					}
					
					// A move of over 40 pixels since the last frame, or 240 from the first touch,
					// commits a slide; moving right goes to the previous world, and time scale
					// stays 10 until the slide ends.
					if( Mathf.Abs(currPos.x-lastTouch.x) > 40 || Mathf.Abs(currPos.x-firstTouch.x) > 240 ) {
							change = true;
						Time.timeScale = 10;
						if(currPos.x > lastTouch.x)
							next = false;
						else
							next = true;
					}else {
					
						// Otherwise the backgrounds follow the finger, offset by the drag distance
						// times GameManager.pixelRatio().
						diff = (currPos.x-firstTouch.x);
						
						lastTouch = currPos;
						
						float worldDiff = diff * GameManager.pixelRatio();
						SetPositionX(bg0, worldDiff);
						
						float worldDiff2 = (diff) * GameManager.pixelRatio() + Screen.width*2;
						SetPositionX(bg1, worldDiff2);
						
						float worldDiff3 = (diff) * GameManager.pixelRatio() - Screen.width*2;
						SetPositionX(bg2, worldDiff3);
					}
				}
				else {
					// On release diff is still 0 here, so the backgrounds return to their rest
					// positions.
					firstTouch = new Vector2(-999,-999);
					if(!change) {
						diff = Mathf.Lerp(diff, 0, 0.05f);
						
						float worldDiff = (diff) * GameManager.pixelRatio();
						SetPositionX(bg0, worldDiff);
						
						float worldDiff2 = (diff) * GameManager.pixelRatio() + Screen.width*2;
						SetPositionX(bg1, worldDiff2);
						
						float worldDiff3 = (diff) * GameManager.pixelRatio() - Screen.width*2;
						SetPositionX(bg2, worldDiff3);
					}
			}
			
			diff += xVel;
			
			// The menu fades in at 3 per second (about a third of a second) while idle, and out at
			// 1.42 per second otherwise.
			if(!gm.IsPlaying() && PlayerPrefs.GetInt("Level") == 1 && PlayerPrefs.GetInt("ThemeMenu") == 0) {
				if(levelAlpha < 1f) {
					levelAlpha += Time.deltaTime*3f;
					if(levelAlpha > 1f)
						levelAlpha = 1f;
				}
			}
			else {
				if(levelAlpha > 0) {
					levelAlpha -= Time.deltaTime*1.42f;
					if(levelAlpha < 0)
						levelAlpha = 0;
				}
			}
			
			// Background alpha follows levelAlpha only upward, so backgrounds stay visible during
			// play; with the theme menu open it follows both ways.
			if(bg0.renderer.material.color.a < levelAlpha || PlayerPrefs.GetInt("ThemeMenu") == 1)	{
				Color temp = bg0.renderer.material.color;
				temp.a = levelAlpha;
				bg0.renderer.material.color = temp;
				
				Color temp2 = bg1.renderer.material.color;
				temp2.a = levelAlpha;
				bg1.renderer.material.color = temp2;
				
				Color temp3 = bg2.renderer.material.color;
				temp3.a = levelAlpha;
				bg2.renderer.material.color = temp3;
			}
			
			if(change) UpdateMenuChange();
		}
		
		else {
			// Leaving level mode tears down the backgrounds and counters once, since Clear nulls
			// bg0.
			if(bg0 != null)
				Clear();
		}
		
	}
	
	public void UpdateMenuChange() {
		// xOffset closes 5% of the gap per frame, not per second, so from 0 it passes -479 after
		// about 121 frames; the switch then snaps it to 0 with rebuilt textures.
		if (next) {
			if(xOffset > -480)
				xOffset = Mathf.Lerp(xOffset,-480,0.05f);
			if(xOffset < -479) {
				ChangeWorld();
				xOffset = 0;
				change = false;
				Time.timeScale = 1f;
			}
			
			// During the slide the neighbours sit 480 units either side, scaled by
			// GameManager.pixelRatio().
			float worldDiff = (xOffset) * GameManager.pixelRatio();
			SetPositionX(bg0, worldDiff);
			
			float worldDiff2 = (xOffset+480) * GameManager.pixelRatio();
			SetPositionX(bg1, worldDiff2);
			
			float worldDiff3 = (xOffset-480) * GameManager.pixelRatio();
			SetPositionX(bg2, worldDiff3);
		}
		else {
			if(xOffset < 480)
				xOffset = Mathf.Lerp(xOffset,480,0.05f);
			if(xOffset > 479) {
				PreviousWorld();
				xOffset = 0;
				change = false;
				// PreviousWorld does not select the theme itself, so it is done here.
				themeSystem.SelectTheme(CurrWorld.themeIndex);
				Time.timeScale = 1f;
			}
			
			float worldDiff = (xOffset) * GameManager.pixelRatio();
			SetPositionX(bg0, worldDiff);
			
			float worldDiff2 = (xOffset+480) * GameManager.pixelRatio();
			SetPositionX(bg1, worldDiff2);
			
			float worldDiff3 = (xOffset-480) * GameManager.pixelRatio();
			SetPositionX(bg2, worldDiff3);
		}
	}
	
	public void PreviousWorld() {
		// Rotates the ring back: with three worlds and current 0, current becomes 2, previous 1
		// and next the old current; StartWorld is left unchanged.
		nextWorldIndex = currWorldIndex;
		int prevWorldIndex = ((currWorldIndex+ActiveWorlds.length)-2) % ActiveWorlds.length;
		currWorldIndex = ((currWorldIndex+ActiveWorlds.length)-1) % ActiveWorlds.length;
		NextWorld = CurrWorld;
		CurrWorld = ActiveWorlds[currWorldIndex] as World;
		PrevWorld = ActiveWorlds[prevWorldIndex] as World;
		
		bg0.renderer.material.mainTexture = themeSystem.GetTexture(CurrWorld.themeIndex,Background);
		bg1.renderer.material.mainTexture = themeSystem.GetTexture(NextWorld.themeIndex,Background);
		bg2.renderer.material.mainTexture = themeSystem.GetTexture(PrevWorld.themeIndex,Background);
		
		next = false;
	}
	

	public void ChangeWorld() {
		// Rotates forward using the stored nextWorldIndex and records the new index in StartWorld
		// so a later Setup resumes here.
		CurrWorld = NextWorld;
		currWorldIndex = nextWorldIndex;
		nextWorldIndex = (currWorldIndex+1) % ActiveWorlds.length;
		int prevWorldIndex = ((currWorldIndex+ActiveWorlds.length)-1) % ActiveWorlds.length;
		PrevWorld = ActiveWorlds[prevWorldIndex] as World;
		NextWorld = ActiveWorlds[nextWorldIndex] as World;
		StartWorld = currWorldIndex;
		
		bg0.renderer.material.mainTexture = themeSystem.GetTexture(CurrWorld.themeIndex,Background);
		bg1.renderer.material.mainTexture = themeSystem.GetTexture(NextWorld.themeIndex,Background);
		bg2.renderer.material.mainTexture = themeSystem.GetTexture(PrevWorld.themeIndex,Background);
		
		SetPositionX(bg0, 0);
		SetPositionX(bg1, Screen.width*2);
		SetPositionX(bg2, -Screen.width*2);
			
		themeSystem.SelectTheme(CurrWorld.themeIndex);
	}
	
	public void ChangeWorld(int themeIndex) {
		int j = 0;
		
		// Takes the first active world with the given theme, or index 0 if none matches; an empty
		// ActiveWorlds makes the modulo throw.
		for(int i = 0; i < ActiveWorlds.length; i++) {
			if((ActiveWorlds[i] as World).themeIndex == themeIndex) {
				j = i;
				break;
			}
		}
		
		currWorldIndex = j % ActiveWorlds.length;
		nextWorldIndex = (currWorldIndex+1) % ActiveWorlds.length;
		int prevWorldIndex = ((currWorldIndex+ActiveWorlds.length)-1) % ActiveWorlds.length;
		CurrWorld = ActiveWorlds[currWorldIndex] as World;
		StartWorld = currWorldIndex;
		NextWorld = ActiveWorlds[nextWorldIndex] as World;
		PrevWorld = ActiveWorlds[prevWorldIndex] as World;
		
		bg0.renderer.material.mainTexture = themeSystem.GetTexture(CurrWorld.themeIndex,Background);
		bg1.renderer.material.mainTexture = themeSystem.GetTexture(NextWorld.themeIndex,Background);
		bg2.renderer.material.mainTexture = themeSystem.GetTexture(PrevWorld.themeIndex,Background);
		
		SetPositionX(bg0, 0);
		SetPositionX(bg1, Screen.width*2);
		SetPositionX(bg2, -Screen.width*2);
			
		themeSystem.SelectTheme(CurrWorld.themeIndex);
	}
	
	public void Main () {
		// Caches components from the same GameObject; RecalculateActiveWorlds, Update and OnGUI
		// rely on gm and themeSystem set here.
		gm = GetComponent("GameManager") as GameManager;
		themeSystem = GetComponent("ThemeSystem") as ThemeSystem;
		themeUI = GetComponent("ThemeUI") as ThemeUI;
	}
}
