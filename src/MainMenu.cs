using UnityEngine;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

[System.Serializable] public class MainMenu : MonoBehaviour {

	// Variables that can be changed in the inspector ---------------
	
	public Texture2D logo; // splash screen texture
	public float scoreSize = 3.5f; // size of the score to show on gameover
	public Texture2D infinite; // texture for the infinite label
	public Texture2D progression;
	public Texture2D arcade;
	public Texture2D retry; // texture for the retry label
	public Texture2D dimSplash;
	public Texture2D survived;
	public Texture2D escape; // texture for the escape label
	public Texture2D resume;
	public Texture2D pauseRetry;
	public Texture2D returnShop;
	public Texture2D pausedLabel; // texture for the pause label
	public Texture2D play; // texture for the play label
	public Texture2D leaderboards; // texture for the scores label
	public Texture2D achievements; // texture for the achievements label
	public Texture2D options; // texture for the options label
	public Texture2D musicOn; // texture for the on label for the volume
	public Texture2D musicOff; // texture for the off label for the volume
	public float changeSpeed = 1f; // speed at which the menu changes between the start and end of the game
	public float dimAlpha = 0.5f; // alpha for the dim screen
	public float ScreenFadeTime = 0.5f; // time it takes to fade between the game screen and pause screen
	public Color PauseColor; // color of the pause screen
	public Color GameoverColor; // color of the gameover screen
	public GameObject text; // text to spawn for balls popped
	public GameObject centerText; // text to spawn for balls popped
	public Color GUIColor; // color of the gui
	public string versionText; // version text
	public Texture2D lowerButtons;
	public Rect twitterRect;
	public Rect facebookRect;
	public Rect tutorialRect;

	
	// Private variables ---------------
	
	private string gameTime = "0:00"; // game timer in string form
	private Texture2D MusicTexture; // texture to show el, also what image to play
	private string finalTimeString = "0:00"; // final time string - haha sounds like funal
	private bool musicPlaying = true;
	public bool paused = false;
	public bool showLeaderboard = false;
	private GameObject finalTimeText;
	public Texture2D pause;
	public float pauseY = 15;
	public GUIStyle[] skin;
	private int skinIndex;
	public MessageDisplay DimMessage;
	private Color dimColor;
	private float xPos;
	private float yPos;
	private float width;
	private float height;
	private bool wasFourFingers = false;
	public CreditSystem credits;
	public float menuAlpha;
	public float topAlpha = 0f;
	public bool topMenu = true;
	public float playAlpha = 0;
	public float gameoverAlpha = 0;
	public float loginAlpha = 0;
	public float pauseAlpha = 0;
	public float pauseButtonAlpha = 0;
	public float returnShopAlpha = 0;
	public float gcCollectFrame = 0;
	public float timeScale = 1;
	
	
	// Component references ---------------
	
	private float pixelRatio = 0;
	private GameManager gm;
	private LevelSelectScreen levelSelect;
	private ThemeSystem themeSystem;
	private OptionsMenu optionsMenu;
	private ShopUI shopUI;
	private ThemeUI themeUI;
	
	public float yModifier = 1f;
	
	private float timeToTryLogin = 3;
	private bool attemptedLogin = false;
	
	private float oldTimeStep;
	
	private int LastFrame;
	public AchievementSystem ACS;
	
	public virtual void SetTimeScale (float _timeScale) {
		timeScale = _timeScale;
	}
	
	public virtual void OnApplicationPause(bool _pause){
		// Losing focus pauses the game only during a normal run. Tutorials are never auto-paused.
		if(_pause && gm != null && gm.IsPlaying() && PlayerPrefs.GetInt("TutorialOn") == 0){
			paused = true;
				if(Time.timeScale == 1)
					oldTimeStep = Time.fixedDeltaTime;
		}
	}
	
	public virtual void Awake () {
		// Every control is drawn with an explicit Rect, so Unity's layout pass is not needed.
		useGUILayout = false;
	}
	
	public virtual void Start () {
		musicPlaying = (PlayerPrefs.GetFloat("Volume") > 0.0);
		if(musicPlaying)
			MusicTexture = musicOn;
		else
			MusicTexture = musicOff;
		dimColor.a = 0;
		// Half the width-to-480 ratio, so a 960-pixel-wide screen gives 1.0 and a 480-wide screen
		// gives 0.5. The drawing helpers clamp it to at most 1.
		pixelRatio = Screen.width / 480f * 0.5f;
		// Picks one of three GUIStyles by screen width: under 500, under 1000, or larger. The skin
		// array needs at least three entries.
		if(Screen.width < 500){
			skinIndex = 0;
		}
		else if(Screen.width < 1000)
			skinIndex = 1;
		else
			skinIndex = 2;
		
		// Variables
		attemptedLogin = false;
		
		DimMessage.SetSkin(null, finalTimeText, null);
		DimMessage.fadeIn();
		
		float aspectStd = (float)Screen.width / Screen.height;
		
		if(aspectStd > 1.5f){
			// This applies only to screens wider than 3:2. For example, at 854x480 the pixel ratio
			// is about 0.889, so 480 / (320 * 0.889) is about 1.69, and halving it gives about
			// 0.84, which shrinks the GUI vertically.
			yModifier = Screen.height / (320f * pixelRatio);
			yModifier /= 2;
		}
	}
	
	
	public virtual void Update () {
		if(Input.GetKeyDown(KeyCode.Escape)){
			// The ShouldPause flag is read and cleared by the pause handling in OnGUI, which
			// pauses the game behind the exit prompt.
			if(gm.IsPlaying())
				PlayerPrefs.SetInt("ShouldPause", 1);
			EtceteraAndroid.showAlert("", "Are you sure you want to exit 'a game with Balls'?", "YES", "NO");
		}
		
		int mute = PlayerPrefs.GetInt("Mute");
		// Keeps musicPlaying in step with the Mute preference, which other screens may change.
		if(musicPlaying == false && mute == 0)
			SetMusic();
		if(musicPlaying == true &&  mute == 1)
			SetMusic();
		
		DimMessage.Update();
		
		// Forces a collection every gcCollectFrame frames. Zero or less turns this off.
		if(gcCollectFrame > 0 && (Time.frameCount % gcCollectFrame == 0))
			System.GC.Collect();
	}
	
	public virtual void SetColor(Color _color) {
		GUIColor = _color;
	}
	
	public virtual Color GetColor() {
		return GUIColor;
	}
	
	// called by the game when an end time has been found
	public virtual void SetFinalTime(string ft, int points) {
		finalTimeString = ft;
		pixelRatio = GameManager.pixelRatio();
		// The score text is created once and reused on later game overs. Its scale is set only at
		// creation.
		if(finalTimeText == null){
			finalTimeText = Instantiate(centerText, new Vector3(0,20 * GameManager.pixelRatio(),-6), Quaternion.identity) as GameObject;
			finalTimeText.transform.localScale *= pixelRatio * scoreSize;
		}
		finalTimeText.renderer.material.color = GUIColor;
		
		Color textColor = finalTimeText.renderer.material.color;
		// It starts transparent. OnGUI raises its alpha along with gameoverAlpha in infinite mode
		// only.
		textColor.a = 0;
		finalTimeText.renderer.material.color = textColor;
		
		(finalTimeText.GetComponent("TextMesh") as TextMesh).text = ft;
	}
	
	// called by the game so that the menu knows the time
	public virtual void SetGameTime(string gt) {
		gameTime = gt;
	}
	
	// function to handle the alphas for char fading on the MainMenu screen
	public virtual float UpdateAlpha(float alpha, bool fade) {
		float toTake;
		toTake = 0; // initialize variable
		if(fade){
			if(alpha > 0){
				toTake = Time.deltaTime / changeSpeed;
				if(toTake < 0.01f)
					toTake = 0.01f;
				alpha -= toTake;
				if(alpha < 0)
					alpha = 0;
			}
		}
		else{
			if(alpha < 1){
				toTake = Time.deltaTime / changeSpeed;
				if(toTake < 0.01f)
					toTake = 0.01f;
				alpha += toTake;
				if(alpha > 1)
					alpha = 1;
			}
		}
		return alpha;
	}
	
	// on gui function to create the main menu for the game 
	public virtual void OnGUI() {		
		// need to reset alphas back to 0 when the play button is pressed
		int level = PlayerPrefs.GetInt("Level");
		
		ACS.Draw();
		if(level == 1){
			if(!levelSelect.enabled)
				levelSelect.enabled = true;
		}
		else{
			if(levelSelect.enabled)
				levelSelect.enabled = false;
		}
		
		if(gm.IsPlaying() == true){ // only disable these components when the game is currently playing
			// These components are disabled only after their own fade-out reaches zero, so they
			// never vanish in the middle of a fade.
			if(shopUI.enabled && shopUI.GetAlpha() == 0) // have to set an alpha when being on and off for the shop
				shopUI.enabled = false;
			if(optionsMenu.enabled && optionsMenu.GetAlpha() == 0)
				optionsMenu.enabled = false;
			if(themeUI.enabled && themeUI.GetAlpha() == 0){
				themeUI.ClearMessages(); // clear the messages before they get enabled again
				themeUI.enabled = false;
			}
		}
		else{ // if the gm isnt playing, then display the other 2 texts - this fixes the gameover screen problem
			if(shopUI.enabled == false)
				shopUI.enabled = true;
			if(themeUI.enabled == false)
				themeUI.enabled = true;
			if(optionsMenu.enabled == false)
				optionsMenu.enabled = true;
		}
		
		// While credits or options are open, the pause, menu and top layers fade out and nothing
		// else is drawn or handled.
		if(credits.showing == true || optionsMenu.showing == true){
			pauseAlpha = UpdateAlpha(pauseAlpha, true);
			menuAlpha = UpdateAlpha(menuAlpha, true);
			topAlpha = UpdateAlpha(topAlpha, true);
		}
		else{ // drawing the rest only happens when the credits are not up
			float textAlpha; // alpha of the final Time Text	
			
			if(paused == true){ // show the paused screen
				// When TutorialSelect is set, an open pause is flipped straight back to unpaused.
				if(PlayerPrefs.GetInt("TutorialSelect") == 1){
					paused = !paused;
					PlayerPrefs.SetInt("Paused", paused == false ? 0: 1);
					if(!paused)
						Time.timeScale = 0.1f;
					else if(Time.timeScale == 1)
						oldTimeStep = Time.fixedDeltaTime;
					
					textAlpha = dimColor.a;
					dimColor = PauseColor;
					dimColor.a = textAlpha;
				}
				pauseAlpha = UpdateAlpha(pauseAlpha, false);
				if(Time.timeScale > 0){
					// Time.deltaTime is scaled by timeScale, so the slowdown gets gentler as time
					// slows. The scale snaps to zero once it falls below 0.02.
					Time.timeScale -= ScreenFadeTime * Time.deltaTime * 2;
					// As the game slows, the physics step moves toward 0.002.
					Time.fixedDeltaTime = Mathf.Lerp(0.002f, Time.fixedDeltaTime, Time.timeScale);
					if(Time.timeScale < 0.02f)
						Time.timeScale = 0;
				}
				
				// pause buttons
				if(pauseAlpha > 0.5f){
					if(DrawButton(pauseRetry, (escape.width * 0.9f), 18, 1, true, true)){ // show the retry level
						FlurryBinding.logEvent("Pause - retry", false);
						paused = false;
						// Resuming from exactly 0 would never ramp up, because scaled deltaTime
						// would stay 0. Starting at 0.1 lets the ramp in the unpaused branch run.
						Time.timeScale = 0.1f;
						gm.Reset();						
						int currentTut = PlayerPrefs.GetInt("Tutorial");
						// Steps the tutorial counter back two, with a floor of 0. For example, 5
						// becomes 3 and 1 becomes 0.
						PlayerPrefs.SetInt("Tutorial", (currentTut < 2) ? 0 : currentTut - 2);
						if(level == 1) // LEVEL
							levelSelect.Reload();
						gm.Play();
					}
					
					// draw the escape - for level and for infinite
					if(DrawButton(escape, -35, 15, 1, true, true)){
						FlurryBinding.logEvent("Pause - escape", false);
						paused = false;
						Time.timeScale = 0.1f;
						PlayerPrefs.SetInt("Escaping", 1);
						gm.Reset();
						if(PlayerPrefs.GetInt("TutorialOn") == 1){
							PlayerPrefs.SetInt("BlockSpawnChange", 0);
							themeSystem.SelectTheme(PlayerPrefs.GetString("PreviousTheme"));
							PlayerPrefs.SetInt("TutorialOn", 0);
							gm.Reset();
						}
						else if(level == 0) // INFINITE
							themeUI.ToggleThemeMenu();
					}
				}
			}
			else{ // game is not paused, so fade out the paused screen
				pauseAlpha = UpdateAlpha(pauseAlpha, true);
				// Ramps time back up toward timeScale. Once it reaches 1, both timeScale and the
				// physics step are pinned to their normal values of 1 and 0.04.
				if(Time.timeScale < timeScale){
					Time.timeScale += ScreenFadeTime * Time.deltaTime * 1.2f;
					Time.fixedDeltaTime = Mathf.Lerp(Time.fixedDeltaTime, 0.04f, Time.timeScale);
					if(Time.timeScale >= 1){
						Time.fixedDeltaTime = 0.04f;
						Time.timeScale = 1;
					}
				}
			}
			
			pixelRatio = Screen.width / 480f * 0.5f;

			// The dim overlay's alpha follows dimColor, which fades at the end of OnGUI.
			DimMessage.maxAlpha = DimMessage.fadeAlpha = dimColor.a;
			DimMessage.Draw();
			
			GUI.color = Color.white;
			if(menuAlpha > 0){ // alpha for the menu screens
				textAlpha = menuAlpha;
				Color textColor = GUI.color;
				textColor.a = textAlpha;
				GUI.color = textColor;
	
				// draw the logo
				DrawLabel(logo, 30, 27, 0.8f, true, false);
				
				DrawLabel(lowerButtons, 10, 18, 1, true, true);

				GUI.Label(new Rect(0, 0, 100, 100), versionText);
				
				// handle the paying buttons
				textAlpha = topAlpha;
				Color playColor = GUI.color;
				playColor.a = textAlpha;
				GUI.color = playColor;
				
				// play button
				DrawLabel(play, 10, 0, 1, false, true);
				
				// show the achievements and the leaderboards if the player is connected to game center (became this in ios 4.2)
				if(GameCenterBinding.isPlayerAuthenticated() == true || showLeaderboard == true){
					loginAlpha = UpdateAlpha(loginAlpha, false);
					// Multiplied by topAlpha so the extra buttons fade in and out with the top
					// menu.
					float loginAlphaPost = (topAlpha * loginAlpha);
					Color loginColor = GUI.color;
					loginColor.a = loginAlphaPost;
					GUI.color = loginColor;
					// score button
					DrawLabel(leaderboards, 10, play.height * 0.7f, 1, false, true);
					
					// achievements button - used to be gc:a
					DrawLabel(achievements, 10, play.height * 1.5f, 1, false, true);
					
					// options button
					DrawLabel(options, 10, play.height * 2.4f, 1, false, true);
					
					textAlpha = topAlpha;
					Color alphColor = GUI.color;
					alphColor.a = textAlpha;
					GUI.color = alphColor;
				}else{
					loginAlpha = UpdateAlpha(loginAlpha, true);
					
					float loginAlphaPre = (topAlpha * (1f - loginAlpha));
					Color loginColor = GUI.color;
					loginColor.a = loginAlphaPre;
					GUI.color = loginColor;
					
					// options button
					DrawLabel(options, 10, play.height * 0.7f, 1, false, true);
				}
				
				// infinite mode - 2 are meant to be happening at the same time
				textAlpha = menuAlpha - topAlpha;
				Color infiniteColor = GUI.color;
				infiniteColor.a = textAlpha;
				GUI.color = infiniteColor;
				
				DrawLabel(infinite, 10, 0, 1, false, true);
			}
			
			if(playAlpha > 0){ // alpha for the text still on the splash screen but not on the game over
				GUI.color = GUIColor;
				textAlpha = playAlpha;
				Color playPostColor = GUI.color;
				playPostColor.a = textAlpha;
				GUI.color = playPostColor;
				
				// music button
				DrawLabel(MusicTexture, 0, 0, 1, false, true);
			}	
			
			if(playAlpha > 0){ // pause button - only happening when the game is playing and the player is still playing and game over is showing
				// The pause button hides while the pause screen is up and fades with both the play
				// layer and its own alpha.
				textAlpha = (1f - pauseAlpha) * playAlpha * pauseButtonAlpha;
				Color pauseColor = GUI.color;
				pauseColor.a = textAlpha;
				GUI.color = pauseColor;

				DrawLabel(pause, 0, 0, 1, false, false);
				GUI.color = Color.white;
			}
			
			if(gameoverAlpha > 0){ // show the retry and the exit buttons being with the gameover screen is on
				// Outside a normal run the game-over layer is held at zero, so these labels never
				// show during a tutorial.
				bool isInfinite = PlayerPrefs.GetInt("TutorialOn") == 0;
				if(isInfinite == false)
					gameoverAlpha = 0;
				textAlpha = gameoverAlpha;
				Color gameoverColor = GUI.color;
				gameoverColor.a = textAlpha;
				GUI.color = gameoverColor;
				
				if(level == 0 && PlayerPrefs.GetInt("TutorialOn") == 0){ // equals infinite mode
					// show the retry text and the exit text
					DrawLabel(pauseRetry, escape.width * 0.65f, -16, 1, true, true);
					DrawLabel(escape, -15, -20, 1, true, true);
					
					// draw leaderboards in gameover
					DrawLabel(leaderboards, -140, 18, 1, true, false);
				}else{ // different placements for elevel mode
					if(PlayerPrefs.GetInt("TutorialOn") == 0){
						DrawLabel(pauseRetry, 0 ,0 , 1, true, true);
						DrawLabel(escape, -15, -8, 1, true, false);
					}
				}
			}
			
			if(pauseAlpha > 0){
				textAlpha = pauseAlpha;
				Color pausedColor = GUI.color;
				pausedColor.a = textAlpha;
				GUI.color = pausedColor;
				
				// draw the paused label - on top of everything
				DrawLabel(pausedLabel, 30, pauseY, 1, true, false);
				DrawLabel(pauseRetry, (escape.width * 0.65f), -16, 1f, true, true);
				DrawLabel(escape, -15, -20, 1, true, true);
				
				
				// draw the resume button
				GUI.color = GUIColor;
				textAlpha = pauseAlpha;
				Color resumeColor = GUI.color;
				resumeColor.a = textAlpha;
				GUI.color = resumeColor;
				DrawLabelCenter(resume, 0, 0, 0.66f);
				GUI.color = Color.white;
			}
			
			// modify the alpha of the final time Text
			if(finalTimeText != null){
				// The final score is visible only in infinite mode outside a tutorial. Otherwise
				// it is held transparent.
				if(PlayerPrefs.GetInt("Level") == 0 && PlayerPrefs.GetInt("TutorialOn") == 0){
					textAlpha = gameoverAlpha;
					Color gameoverTextColor = finalTimeText.renderer.material.color;
					gameoverTextColor.a = textAlpha;
					finalTimeText.renderer.material.color = gameoverTextColor;
				}
				else{
					// hide the final text if tutorial or level mode
					Color gameoverTextColor = finalTimeText.renderer.material.color;
					gameoverTextColor.a = 0;
					finalTimeText.renderer.material.color = gameoverTextColor;
				}
			}
			// blend between the top and bottom of the menu
			if(topMenu == true) // at top screen
				topAlpha = UpdateAlpha(topAlpha, false);
			else // at bottom screen
				topAlpha = UpdateAlpha(topAlpha, true);
			
			if(!gm.IsPlaying() && !gm.IsGameOver() && (level == 1 || PlayerPrefs.GetInt("ThemeMenu") == 1)){ // when in the menu
					returnShopAlpha = UpdateAlpha(returnShopAlpha, false);
					if(PlayerPrefs.GetInt("ShopMenu") == 0){ // show in real inizialization
						// pressing this returns us to the main menu when pressed
						if(DrawButton(returnShop, 0, 15, 0.5f, true, false)){
							FlurryBinding.logEvent("Return", false);
							topMenu = true;
							themeUI.ToggleThemeMenu();
							
							// Leaving level mode clears the mode flags and resets the game, so the
							// menu returns to its initial state.
							if(PlayerPrefs.GetInt("ThemeMenu") == 0 && level == 1){ // level mode reset
								PlayerPrefs.SetInt("Level", 0);
								PlayerPrefs.SetInt("Progression", 0);
								PlayerPrefs.SetInt("Infinite", 0);
								paused = false;
								gm.Reset();
							}
						}

						// go to the shop when clicked
						if(DrawButton(returnShop, (returnShop.width / 2.2f), 15, 0.6f, true, false)){
							FlurryBinding.logEvent("Shop", false);
							shopUI.ToggleMenu();
						}
					}
				}
				else{
					returnShopAlpha = UpdateAlpha(returnShopAlpha, true);
				}
			
			if(gm.IsPlaying() || (level == 1 && !gm.IsPlaying() && !gm.IsGameOver()) || PlayerPrefs.GetInt("ThemeMenu") == 1){ // when the game is being played
				if(gm.IsPlaying() == true){
					playAlpha = UpdateAlpha(playAlpha, false);
					if(pauseAlpha <= 0 && PlayerPrefs.GetInt("TutorialSelect") == 0)
						pauseButtonAlpha = UpdateAlpha(pauseButtonAlpha, false);
					else
						pauseButtonAlpha = UpdateAlpha(pauseButtonAlpha, true);
				}
				else{ // remove the pause button
					playAlpha = UpdateAlpha(playAlpha, true);
					pauseButtonAlpha = UpdateAlpha(pauseButtonAlpha, true);
				}
				menuAlpha = UpdateAlpha(menuAlpha, true);
				gameoverAlpha = UpdateAlpha(gameoverAlpha, true);
				
				// they are different draw buttons so that they do not rely on the mobile interface proportions
				// this happens when the game is being played or the game has not been started but the level select is there but hte themeselect is not
				// music button - allow it to be pressed only when in game or in themeUI but not level select
				if(DrawButton(MusicTexture, 0, 0, 1, false, true) && gm.IsPlaying()){
					PlayerPrefs.SetInt("Mute", PlayerPrefs.GetInt("Mute") == 0 ? 1 : 0);
					musicPlaying = PlayerPrefs.GetInt("Mute") == 0;
					if(!musicPlaying){
						FlurryBinding.logEvent("Mute", false);
						// The current volume is saved before it is zeroed, so unmuting restores
						// it.
						PlayerPrefs.SetFloat("LastVolume", PlayerPrefs.GetFloat("Volume"));
					}
					else
						FlurryBinding.logEvent("Unmute", false);
					PlayerPrefs.SetFloat("Volume", !musicPlaying ? 0 : PlayerPrefs.GetFloat("LastVolume"));
					MusicTexture = !musicPlaying ? musicOff : musicOn;
				}
				
				// resume button using the paused label as reference for y
				if(gm.IsPlaying() && PlayerPrefs.GetInt("TutorialSelect") == 0)
					if(((pauseAlpha > 0.5f && DrawButtonCenter(resume, 0, 0, 0.66f) && paused) || (Input.GetButtonDown("Pause") || Input.GetKeyDown(KeyCode.Pause) || (!paused && DrawButton(pause, 0, 0, 1.2f, false, false)) || (!paused && PlayerPrefs.GetInt("ShouldPause") == 1)))){ // press pause when anything is pressed
						if(PlayerPrefs.GetInt("ShouldPause") == 1)
							PlayerPrefs.SetInt("ShouldPause", 0);
						paused = !paused;
						PlayerPrefs.SetInt("Paused", paused == false ? 0: 1);
						if(!paused)
							Time.timeScale = 0.1f;
						else if(Time.timeScale == 1)
							oldTimeStep = Time.fixedDeltaTime;
						
						// The background switches to PauseColor but keeps its current alpha, so
						// the dim fade continues smoothly.
						textAlpha = dimColor.a;
						dimColor = PauseColor;
						dimColor.a = textAlpha;
					}
			}
				
			else if(gm.IsGameOver()){ // handle the gameover buttons
				// Game over always clears pause, and the background switches to GameoverColor with
				// its alpha kept.
				paused = false;
				textAlpha = dimColor.a;
				dimColor = GameoverColor;
				dimColor.a = textAlpha;
				
				// handle the alpha fading between the screens
				menuAlpha = UpdateAlpha(menuAlpha, true);
				gameoverAlpha = UpdateAlpha(gameoverAlpha, false);
				playAlpha = UpdateAlpha(playAlpha, true);
				
				if(PlayerPrefs.GetInt("TutorialOn") == 0) { // dont show any gameover text when in tutorial
					if(level == 0){ // show all of the buttons in infinite mode
						if(DrawButton(pauseRetry, (escape.width * 0.9f), -16, 1, true, true)){ // show the retry level
							FlurryBinding.logEvent("Gameover - retry", false);
							paused = false;
							Time.timeScale = 0.1f;
							gm.Reset();
							gm.Play();
						}
						
						// draw the leaderboards
						if(DrawButton(leaderboards, -140, 18, 1, true, false)){
							FlurryBinding.logEvent("Gameover - leaderboards", false);
							// Uses OpenFeint when logged in. Otherwise CheckGameCenter shows an
							// alert or the dashboard.
							if(OpenFeintFacade.GetInstance().isUserLoggedIn()){
								OpenFeintFacade.GetInstance().LaunchDashboardWithLeaderboardID(PlayerPrefs.GetString("LeaderboardOF"));
							}
							else{
								CheckGameCenter();
							}
						}
						
						// draw the exit text
						if(DrawButton(escape, -45, -20, 1, true, true)){ // show the escape text
							FlurryBinding.logEvent("Gameover - escape", false);
							paused = false;
							Time.timeScale = 0.1f;
							gm.Reset();
							themeUI.ToggleThemeMenu();
						}
					}else{ // only show the retry when you are in level and remove the leaderboards and the tutorial box
						if(DrawButton(pauseRetry, 20, 0, 1, true, true)){ // show the retry level
							FlurryBinding.logEvent("Gameover - retry", false);
							paused = false;
							Time.timeScale = 0.1f;
							gm.Reset();
							if(level == 1) // LEVEL
								levelSelect.Reload();
							gm.Play();
						}
						if(DrawButton(escape, -15, -8, 1, true, false)){ // show the escape text
							FlurryBinding.logEvent("Gameover - escape", false);
							paused = false;
							Time.timeScale = 0.1f;
							gm.Reset();
						}
					}
				}
				else
					gameoverAlpha = 0;
			}
			else{ // should only show when it is on the main menu
				// handle the alpha movement
				if(topMenu) // at top screen
					topAlpha = UpdateAlpha(topAlpha, false);
				
				menuAlpha = UpdateAlpha(menuAlpha, false);
				gameoverAlpha = UpdateAlpha(gameoverAlpha, true);
				playAlpha = UpdateAlpha(playAlpha, true);
				
				if(PlayerPrefs.GetInt("Options") == 0){ // allow these buttons to be used when options/credits screens not going
					// should apear on just the main buttons
					if(DrawButton(twitterRect.x, twitterRect.y, twitterRect.width, twitterRect.height, true, true)){ 
						FlurryBinding.logEvent("Main menu - Twitter", false);
						// Links open only when some network is reachable. Otherwise the press is
						// just logged.
						if(Application.internetReachability != NetworkReachability.NotReachable)
							Application.OpenURL("http://www.twitter.com/examplestudio");
					}
					// should apear on just the main buttons
					if(DrawButton(facebookRect.x, facebookRect.y, facebookRect.width, facebookRect.height, true, true)){
						FlurryBinding.logEvent("Main menu - Facebook", false);
						if(Application.internetReachability != NetworkReachability.NotReachable)
							EtceteraAndroid.showWebView("Facebook - Example Studio", "http://www.facebook.com/examplestudio");
					}
					// should apear on just the main buttons
					if(DrawButton(tutorialRect.x, tutorialRect.y, tutorialRect.width, tutorialRect.height, true, true)){ // goto the tutorial
						FlurryBinding.logEvent("Main menu - Tutorial", false);
						(this.GetComponent("TutorialManager") as TutorialManager).Setup();
					}
				
					// The top screen offers Play. Once Play is pressed, topMenu is false and the
					// infinite button takes its place.
					if(topMenu){
						if(DrawButton(play, 10, 0, 1, false, true)){
							FlurryBinding.logEvent("Main menu - Play", false);
							topMenu = false;
							PlayerPrefs.SetInt("Infinite", 1); // start infinite mode
							themeUI.ToggleThemeMenu();
						}
						
						// show the achievements and the leaderboards if the player is connected to game center (became this in ios 4.2)
						if(GameCenterBinding.isPlayerAuthenticated() == true || showLeaderboard == true){
							if(DrawButton(leaderboards, 10, play.height, 0.8f, false, true)){
								FlurryBinding.logEvent("Main menu - Leaderboards", false);
								Debug.Log("Leaderboard pressed");
								if(OpenFeintFacade.GetInstance().isUserLoggedIn()){
									OpenFeintFacade.GetInstance().LaunchLeaderboards();
								}
								else{
									CheckGameCenter();
								}
							}
							
							// achievements button - used to be gc:a
							if(DrawButton(achievements, 10, (play.height + leaderboards.height) * 0.9f, 0.8f, false, true))
							{
								FlurryBinding.logEvent("Main menu - Achievements", false);
								if(OpenFeintFacade.GetInstance().isUserLoggedIn())
									OpenFeintFacade.GetInstance().LaunchAchievements();
								else
									CheckGameCenter();
							}
							if(DrawButton(options, 10, (play.height + leaderboards.height + options.height) * 0.9f, 0.8f, false, true)){
								FlurryBinding.logEvent("Main menu - Options", false);
								optionsMenu.ToggleMenu();
							}
								
						}
						else{ // draw options lower than normal
							if(DrawButton(options, 10, play.height, 0.8f, false, true)){
								FlurryBinding.logEvent("Main menu - Options", false);
								optionsMenu.ToggleMenu();
							}
						}
					}
					else{
						// infinite mode - 2 are meant to be happening at the same time
						if(DrawButton(infinite, 10, 0, 1, false, true))
						{
							PlayerPrefs.SetInt("Infinite", 1); // start infinite mode
							themeUI.ToggleThemeMenu();
						}
					}
				}
			}
			
			// alphas for the dim screen to overlay the game - either paused or gameover
			if(paused || (gm.IsGameOver() && level != 1)){
				if(dimColor.a < dimAlpha){
					dimColor.a += Time.deltaTime * ScreenFadeTime;
					if(dimColor.a > dimAlpha)
						dimColor.a = dimAlpha;
				}
			}
			else{
				if(dimColor.a > 0){
					dimColor.a -= Time.deltaTime * ScreenFadeTime;
					if(dimColor.a < 0)
						dimColor.a = 0;
				}
			}
		}
	}
	
	// custom function so the different mobile devices do not have to worry about the interface
	public virtual void DrawLabel(Texture2D image, float x, float y, float scale, bool bottom, bool right) {
		// Caps scaling at 1, so screens wider than 960 draw at native texture size.
		if(pixelRatio > 1)
			pixelRatio = 1;
		
		xPos = x * pixelRatio;
		yPos = y * pixelRatio * yModifier;
		width = image.width * scale * pixelRatio * yModifier;
		height = image.height * scale * pixelRatio * yModifier;
		
		if(bottom == true)
			yPos = Screen.height - (height + yPos);
		if(right == true)
			xPos = Screen.width - (width + xPos);
		
		GUI.Label(new Rect(xPos, yPos, width, height), image, skin[skinIndex]);
	}
	
	// custom function so the different mobile devices do not have to worry about the interface
	public virtual void DrawFullScreen(Texture2D image) {
		// Both sides use Screen.width.
		GUI.DrawTexture(new Rect(0, 0, Screen.width * 2, Screen.width * 2), image);
	}
	
	// custom function so the different mobile devices do not have to worry about the interface
	// return true when the button is pressed
	public virtual bool DrawButton(Texture2D image, float x, float y, float scale, bool bottom, bool right) {
		pixelRatio = Screen.width / 480f * 0.5f;
		if(pixelRatio > 1)
			pixelRatio = 1;
		
		xPos = x * pixelRatio;
		yPos = y * pixelRatio * yModifier;
		width = image.width * scale * pixelRatio * yModifier;
		height = image.height * scale * pixelRatio * yModifier;
		
		if(bottom == true)
			yPos = Screen.height - (height + yPos);
		if(right == true)
			xPos = Screen.width - (width + xPos);
		
		return GUI.Button(new Rect(xPos, yPos, width, height), null as Texture2D, skin[skinIndex]);
	}
	
	// function to set the volume and volume for the music
	public virtual void SetMusic() {
		if(musicPlaying)
			PlayerPrefs.SetFloat("LastVolume", PlayerPrefs.GetFloat("Volume"));
		musicPlaying = PlayerPrefs.GetInt("Mute") == 0;
		PlayerPrefs.SetFloat("Volume", !musicPlaying ? 0 : PlayerPrefs.GetFloat("LastVolume"));
		MusicTexture = !musicPlaying ? musicOff : musicOn;
	}
	
	// same function as DrawLabel but can be centered
	public virtual void DrawLabelCenter(Texture2D image, float x, float y, float scale) {
		pixelRatio = Screen.width / 480f * 0.5f;
		if(pixelRatio > 1)
			pixelRatio = 1;
		
		width = image.width * scale * pixelRatio * yModifier;
		height = image.height * scale * pixelRatio * yModifier;		
		xPos = (x * pixelRatio) - (width / 2) + (Screen.width / 2);
		yPos = (y * yModifier * pixelRatio) - (height / 2) + (Screen.height / 2);
		
		GUI.DrawTexture(new Rect(xPos, yPos, width, height), image);
	}
	
	// custom function so the buttons are not dependent on the game device
	// return true when the button is pressed - can draw buttons outside of the scope of the rest of them
	public virtual bool DrawButton(float x, float y, float width, float height, bool right, bool bottom) {
		pixelRatio = GameManager.pixelRatio();
		pixelRatio *= (1 - 0.05f * pixelRatio);
		width *= pixelRatio;
		height *= pixelRatio;		
		xPos = (x * pixelRatio) - (width / 2);	
		yPos = (y * pixelRatio) - (height / 2);
		
		if(right)
			xPos = Screen.width - xPos;
		
		if(bottom)
			yPos = Screen.height - yPos;
		
		return GUI.Button(new Rect(xPos,yPos , width, height), null as Texture2D, new GUIStyle());
	}
	
	// function to draw buttons using the draw label center coordinates - used for the achievements and leaderboards, this took forever!!!!
	public virtual bool DrawButtonCenter(Texture2D image, float x, float y, float scale) {
		pixelRatio = Screen.width / 480f * 0.5f;
		if(pixelRatio > 1)
			pixelRatio = 1;
		
		width = image.width * scale * pixelRatio * yModifier;
		height = image.height * scale * pixelRatio * yModifier;
		float xPos1 = (x * pixelRatio) - (width / 2) + (Screen.width / 2);
		float yPos1 = (y * pixelRatio * yModifier) - (height / 2) + (Screen.height / 2);
		return GUI.Button(new Rect(xPos1, yPos1, width, height), null as Texture2D, skin[skinIndex]);
	}
	
	// button to show if the person has a GameCenter or OpenFeint
	public virtual void CheckGameCenter() {
		if(Application.internetReachability == NetworkReachability.NotReachable)
			EtceteraAndroid.showAlert("OpenFeint", "Wifi or Cellular network required to use OpenFeint", "OK");
		else
			OpenFeintFacade.GetInstance().OpenDashboard();
	}	
	
	/// <summary>
	/// Fills the component references that Update and OnGUI dereference without null checks. All of
	/// these components must be on the same GameObject.
	/// </summary>
	public virtual void Main () {
		// Get all component references ---------------
		credits = this.GetComponent("CreditSystem") as CreditSystem;
		gm = this.GetComponent("GameManager") as GameManager;
		levelSelect = this.GetComponent("LevelSelectScreen") as LevelSelectScreen;
		themeSystem = this.GetComponent("ThemeSystem") as ThemeSystem;
		optionsMenu = this.GetComponent("OptionsMenu") as OptionsMenu;
		shopUI = this.GetComponent("ShopUI") as ShopUI;
		themeUI = this.GetComponent("ThemeUI") as ThemeUI;
		ACS = AchievementManager.GetAchievementSystem();
	}
	
}
