/*
 * Runs one round-based arcade session in Unity: it builds the scene, the cannon pool, the walls
 * and the on-screen clock, switches spawners between idle, theme and level modes, and drives the
 * round clock, the spawner, powerups and achievements from FixedUpdate. Main must cache the
 * sibling components before Start uses them. A round begins with Play, which calls SetupGame. It
 * ends either in SetGameOver, which scores the round and stores points and best times in
 * preferences, or in Reset, which abandons it. Both of those hand control back to the loading
 * spawner. PreviewLabs.PlayerPrefs holds every persistent counter and mode flag and is flushed
 * when the app pauses or quits.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Array = UnityScript.Lang.Array;

[System.Serializable]
public class GameManager : MonoBehaviour {

	public GameObject Gun;
	public GameObject Wall;
	
	public GameObject Background;
	public GameObject Foreground;
	public GameObject TimerFont;
	public GameObject PointsFont;

	/// <summary>
	/// Value written to Time.timeScale when a round starts in SetupGame.
	/// </summary>
	public float TimeScale = 1;
	

	public GameObject defaultSpawnSystem;
	public GameObject loadingSpawnSystem;
	public GameObject playingSpawnSystem;
	/// <summary>
	/// Spawner object that the next LoadSpawner call will activate; SetSpawner and DefaultSpawner
	/// change it.
	/// </summary>
	public GameObject currentSpawnSystem;
	
	public string currentTheme;

	public AudioClip currentSong;
	public AudioClip nextSong;
	public bool changeSong = false;

	/// <summary>
	/// While true, FixedUpdate stops feeding time to the spawner; it is set when a level sequence
	/// finishes in Update and cleared by every LoadSpawner call.
	/// </summary>
	public bool waitForNewSpawner = false;
	
	/// <summary>
	/// Gun instances built by CreateCannons, sorted by GunScript id, so index 0 is the lowest id.
	/// </summary>
	public Array cannonObjects;

	public GameObject cameraObject;
	
	public string AndroidRatingLink;
	
	public MessageDisplay scoreMessage;
	
	public float powerupMinTime = 45;
		public float powerupRandTime = 30;
		/// <summary>
		/// Countdown in game seconds until the next powerup attempt; it is armed in SetupGame and
		/// decremented in FixedUpdate.
		/// </summary>
		private float nextPowerupTime;
	
	/// <summary>
	/// Objects handed over by the spawner at game over or reset so they stay on screen between
	/// rounds; FixedUpdate prunes them and ClearPreserved destroys the rest.
	/// </summary>
	private Array PreservedObjects;
	
	private float SpawnTimer;
	/// <summary>
	/// Seconds played in the current round, advanced only while playing; scoring, the clock text
	/// and the spawner timeline all read it.
	/// </summary>
	public float GameTimer;
	private GameObject timer;
	private GameObject fps;
	
	public bool playing = false;
	public bool gameover = false;
	private bool setup = false;
	public bool handheld = true;
	
	private int finalTime;
	
	/// <summary>
	/// Static copy of the inspector field handheld, set in Awake.
	/// </summary>
	public static bool Handheld;
	
	private AchievementSystem ACS;
	
	private float PIXEL_RATIO;
	
	private GameObject gun;
	
	private GameObject leftWall;
	private GameObject rightWall;
	
	private SpawnSystem Spawner;
	
	private Rect World;

	public Color GUIColor;
	
	private ThemeSystem themeSystem;
	private MainMenu mainMenu;
	private LevelSelectScreen levelSystem;
	
	private AudioSource music;
	
	private PowerupSystem powerupSystem;
	
	private GunScript gunScript;

	public TextMesh TimerText;
	public Material TimerMaterial;
	
	public static int playCount;
	
	private AudioClip bulletSong;

	/// <summary>
	/// Preferences are flushed here and on pause so that values set during play are written out
	/// before the process may end.
	/// </summary>
	void OnApplicationQuit(){
		PreviewLabs.PlayerPrefs.Flush();
		FlurryAndroid.onEndSession();
	}

	void OnApplicationPause(){
		PreviewLabs.PlayerPrefs.Flush();
	}

	/// <summary>
	/// Returns the inner spawner of the SpawnSystem that is currently loaded, not the component
	/// itself.
	/// </summary>
	public Spawner GetSpawner(){
		return Spawner.spawner;
	}
	/// <summary>
	/// Only the RGB of the timer material is taken from the new colour, because the timer's alpha
	/// is its fade state, which FixedUpdate animates.
	/// </summary>
	public void SetColor(Color _color){
		GUIColor = _color;
		if(timer){
		//For some reason, the alpha sometimes changes, check for that beforehand
		float oldAlpha = TimerMaterial.color.a;
		TimerMaterial.color = GUIColor;
		Color newColor = TimerMaterial.color;
		newColor.a = oldAlpha;
		TimerMaterial.color = newColor;
		}
	}
	
	
	
	/// <summary>
	/// SetupGame runs first, then the persistent GamesPlayed counter goes up by one.
	/// </summary>
	public void Play(){
		SetupGame();
		PreviewLabs.PlayerPrefs.SetInt("GamesPlayed",PreviewLabs.PlayerPrefs.GetInt("GamesPlayed")+1);
	}
	
	public bool IsPlaying(){ return playing; }
	
	public bool IsGameOver(){ return gameover; }
	
	
	/// <summary>
	/// Scale factor relative to a 480-pixel-wide screen, doubled; for example a 960-pixel-wide
	/// screen gives 960 / 480 * 2 = 4. CreateCannons, CreateWalls and the text scaling in Start all
	/// multiply by it.
	/// </summary>
	public static float pixelRatio(){
		
		//Original is 480 px wide, standard scale
		return Screen.width / 480.0f * 2;
	}
	
	/// <summary>
	/// Does nothing if the clip is already loaded. The gun's bullet song is replaced only when it
	/// differs from the cached one, and the volume is reapplied from preferences after Play.
	/// </summary>
	public void LoadSong(AudioClip song, AudioClip _bulletSong){
		if(music.clip == song)
			return;

		if(_bulletSong != bulletSong){
			bulletSong = _bulletSong;
			// The gun's song is set only after CreateCannons has assigned a gun; before that the
			// clip is just cached.
			if(gun != null)
				gunScript.LoadSong(bulletSong,0);
		}
		music.Stop();
		music.clip = song;
		music.Play();
		music.volume = PreviewLabs.PlayerPrefs.GetFloat("Volume");
	}
	
	/// <summary>
	/// Handheld is static, so every script sees this manager's inspector setting through it.
	/// </summary>
	void Awake(){
			Debug.Log("Platform identified: " + Application.platform);
			Handheld = handheld;
			pixelRatio();
			PreservedObjects = new Array();
	}
	
	
	
	/// <summary>
	/// When both BlockSpawnChange and TutorialOn are 1 the request is ignored, and a later
	/// LoadSpawner call reloads the spawner that is already current. Outside a round the new
	/// spawner is only stored; SetupGame loads it.
	/// </summary>
	public void SetSpawner(GameObject newSpawner){
		//Block the spawner change if mid-tutorial
		if(PreviewLabs.PlayerPrefs.GetInt("BlockSpawnChange") == 1 && PreviewLabs.PlayerPrefs.GetInt("TutorialOn") == 1)
			return;
		currentSpawnSystem = newSpawner;
		if(playing){
			waitForNewSpawner = false;
			LoadSpawner();
		}
	}
	
	public void DefaultSpawner(){
		currentSpawnSystem = defaultSpawnSystem;
		if(playing){
			waitForNewSpawner = false;
			LoadSpawner();
		}
	}
	
	/// <summary>
	/// Shuts down the previous spawner before setting up the new one, so two spawners never run at
	/// once, and records the loaded object in playingSpawnSystem. Outside a round the gun is
	/// switched off, because the new spawner may be a menu or loading one.
	/// </summary>
	public void LoadSpawner(){
		waitForNewSpawner = false;
		// Spawner is null only before Main has run.
		if(Spawner)
			Spawner.spawner.Shutdown();
		playingSpawnSystem = currentSpawnSystem;
		Spawner = (currentSpawnSystem.GetComponent("SpawnSystem") as SpawnSystem);
		Spawner.spawner.Setup();
		if(!playing)
			gunScript.TurnOff();
	}

	
	
	
	/// <summary>
	/// With orthographicSize equal to Screen.height, the view spans -Screen.height to
	/// +Screen.height vertically and, by aspect, -Screen.width to +Screen.width horizontally.
	/// World-space positions below therefore use screen sizes directly, and y = World.height is the
	/// top edge.
	/// </summary>
	void Start () {
		Camera.main.orthographicSize = Screen.height;
		
		World.width = Screen.width;
		World.height = Screen.height;
		
		PIXEL_RATIO = pixelRatio();

		//Setup timer
		timer = Instantiate(TimerFont,new Vector3(0.0f,World.height,30.0f),Quaternion.identity) as GameObject;
		// The timer starts fully transparent; FixedUpdate fades it in during play.
		TimerMaterial = timer.renderer.material;
		Color timerColor = TimerMaterial.color;
		timerColor.a = 0;
		TimerMaterial.color = timerColor;
		TimerText = timer.GetComponent("TextMesh") as TextMesh;
		timer.transform.localScale *= (PIXEL_RATIO  * 6);
		
		// Background at z 500 sits behind the play field and foreground at z -5 in front of it.
		GameObject background = Instantiate(Background,new Vector3(0.0f,0.0f,500.0f),Quaternion.identity) as GameObject;
		
		GameObject foreground = Instantiate(Foreground,new Vector3(0.0f,0.0f,-5.0f),Quaternion.identity) as GameObject;
		// The foreground stays active, so the power-ups can find it by name.
		foreground.name = "Foreground";

		//Instantiate FPS Text, showable on debug clicking thrice
		GameObject tFPSText = (GameObject)Instantiate(TimerFont,
			new Vector3(
				0 - Screen.width + (640/*UI WIDTH*/ / 2),
				0 - Screen.height + (240/*UI HEIGHT*/ / 2),
				0),
			Quaternion.identity);

		tFPSText.transform.localScale = tFPSText.transform.localScale * (PIXEL_RATIO * 3);
		tFPSText.renderer.enabled = false;
		tFPSText.renderer.material.color = new Color(0.0f,0.0f,0.0f,1.0f);
		FPSText = tFPSText.GetComponent("TextMesh") as TextMesh;
		// Starts the first FPS sampling window at the current real time.
		lastInterval = Time.realtimeSinceStartup;
		
		
		// Cannons are created before the walls and before the spawner's Setup. Spawner and ACS
		// must already have been assigned by Main.
		CreateCannons();
		CreateWalls();
		Spawner.spawner.Setup();
		
		ACS.Setup(null);
		
		//Try forcing the tutorial at opening
		if(PreviewLabs.PlayerPrefs.GetInt("ForceTutorial") == 1)
			(GetComponent("TutorialManager") as TutorialManager).Setup();
		
		// Marks the first SetupGame as a fresh start, so it counts toward the playcount
		// statistics.
		wasGameover = true;
		
		//Setup scoring text
		foreach(MessageDisplay message in pointsMessages){
			message.SetSkin(null,PointsFont,null);
		}
		scoreMessage.SetSkin(null,TimerFont,null);

		if(playHash == null)
			playHash = new Dictionary<string,String>();
		
		// The coroutine waits until no round is running before it shows login and alert dialogs.
		StartCoroutine(LoginMessages());
	}

	/// <summary>
	/// Instantiates every prefab under Resources/Cannons that has an active GunScript. Each copy is
	/// parked below the bottom edge at y = -Screen.height - 36 * ratio and scaled by ratio * 48.
	/// The copies are then sorted by id, turned into shop slides, and the lowest-id gun becomes the
	/// current one.
	/// </summary>
	public void CreateCannons(){
		//Construct gun pool
		cannonObjects = new Array();
		UnityEngine.Object[] guns = Resources.LoadAll("Cannons", typeof(GameObject));
		float PIXEL_RATIO = pixelRatio();
		
		Array previousAmmoBar = null;
		GameObject[] previousTurrets = null;
		
		foreach(GameObject gunObj in guns){
			GunScript gun = gunObj.GetComponent("GunScript") as GunScript;
			if(gun != null){
				if(gun.Active){

				GameObject gunCopy = Instantiate(gunObj, new Vector3(0.0f,(0 - Screen.height) - 36 * PIXEL_RATIO,0.0f),Quaternion.identity) as GameObject;
				gun = gunCopy.GetComponent("GunScript") as GunScript;

				float ballScale = PIXEL_RATIO * 48;
				gunCopy.transform.localScale = gunCopy.transform.localScale * ballScale;
					
				gunCopy.name = "Gun";

				//Register game manager and spawned parent game object
				(gunCopy.GetComponent("ContactKill") as ContactKill).RegisterManager(this.gameObject);
				gun.Register(this.gameObject);

				// Only the first active gun creates the ammo bar and turrets; every later gun is
				// given those same objects, so all cannons share one set. Because sorting happens
				// afterwards, that first gun is not necessarily index 0.
				if(previousAmmoBar == null){
					gun.MakeAmmoBar();
					gun.MakeTurrets();
					previousAmmoBar = gun.GetAmmoBar();
					previousTurrets = gun.GetTurrets();
				}
				else{
					gun.SetAmmoBar(previousAmmoBar);
					gun.SetTurrets(previousTurrets[0], previousTurrets[1]);
				}
				// Each copy starts off and inactive until SetupGame activates the selected one.
				gun.TurnOff();
				gun.Deactivate();
				cannonObjects.Add(gunCopy);
				}
			}
		}
		
		// Orders the cannons by GunScript id, so slide order and index lookups in SetGun(int)
		// follow id order.
		cannonObjects.Sort(delegate(object a, object b) {return CompareCannons(a as GameObject, b as GameObject);});
		int len = cannonObjects.length;
		CannonSlide[] cannonSlides = new CannonSlide[len];
		GameObject cannon = null;
		for(int i = 0; i < len; i++){
			cannon = cannonObjects[i] as GameObject;
			var cannonGun = cannon.GetComponent("GunScript") as GunScript;
			cannonSlides[i] = new CannonSlide();
			cannonSlides[i].image = cannon.renderer.sharedMaterial.mainTexture as Texture2D;
			cannonSlides[i].cost = cannonGun.cost;
			cannonSlides[i].description = cannonGun.description;
			cannonSlides[i].index = cannonGun.id;
			cannonSlides[i].cannon = cannon;
		}
		
		SetGun(cannonObjects[0] as GameObject);
		
		(GetComponent("ShopUI") as ShopUI).SetSlides(cannonSlides);
	}
	
	/// <summary>
	/// Treats any object without a GunScript as equal to every other, returning 0; otherwise
	/// compares by id ascending.
	/// </summary>
	public int CompareCannons(GameObject a, GameObject b)
	{
		if ( !a.GetComponent("GunScript") || !b.GetComponent("GunScript")) {
			return 0;
		}

		else{
			return ((GunScript)a.GetComponent("GunScript")).id.CompareTo(((GunScript)b.GetComponent("GunScript")).id);
		}
	}
	
	/// <summary>
	/// Deactivates the previously selected gun before switching, so only the new one gets activated
	/// by the next SetupGame.
	/// </summary>
	public void SetGun(GameObject _gun){
		
		//Turn off old gun if it's around
		if(gunScript != null)
			gunScript.Deactivate();
		
		gun = _gun;
		gunScript = _gun.GetComponent("GunScript") as GunScript;
	}
	
	/// <summary>
	/// The index refers to the id-sorted cannonObjects list.
	/// </summary>
	public void SetGun(int index){
		SetGun(cannonObjects[index] as GameObject);
	}

	/// <summary>
	/// wallDepth is half the screen height times the pixel ratio; for example a height of 540 and a
	/// ratio of 4 give 1080. Each wall is centred wallDepth beyond the screen edge at x =
	/// ±(World.width + wallDepth), its y scale is multiplied by wallDepth * 5 and its x scale by
	/// wallDepth / 0.5. The left wall is turned 180 degrees about z so it mirrors the right one.
	/// </summary>
	public void CreateWalls(){
		//Create Walls
		float wallDepth = (this.World.height * PIXEL_RATIO) * .5f;
		leftWall = Instantiate(Wall, new Vector3(0-World.width-wallDepth, 0.0f,0.0f), Quaternion.Euler(0.0f,0.0f,180.0f)) as GameObject;
		// Both walls are parented to the manager, whose x FixedUpdate pins to 0.
		leftWall.transform.parent = transform;
		float newLocY = leftWall.transform.localScale.y * ((wallDepth) * 5);
		leftWall.transform.localScale = new Vector3(leftWall.transform.localScale.x, newLocY, leftWall.transform.localScale.z);
		
		float newLocX = leftWall.transform.localScale.x * (wallDepth / 0.5f);
		leftWall.transform.localScale = new Vector3(newLocX,leftWall.transform.localScale.y, leftWall.transform.localScale.z);
		leftWall.name = "LeftWall";
		
		rightWall = Instantiate(Wall, new Vector3(0.0f+World.width+wallDepth, 0.0f,0.0f), Quaternion.identity) as GameObject;
		rightWall.transform.parent = transform;
		wallDepth = (PIXEL_RATIO * this.World.height) * .5f;
		newLocY = rightWall.transform.localScale.y * ((wallDepth) * 5);
		rightWall.transform.localScale = new Vector3(rightWall.transform.localScale.x, newLocY, rightWall.transform.localScale.z);
		newLocX = rightWall.transform.localScale.x * (wallDepth / 0.5f);
		rightWall.transform.localScale = new Vector3(newLocX,rightWall.transform.localScale.y, rightWall.transform.localScale.z);
		rightWall.name = "RightWall";
	}

	/// <summary>
	/// Polls every 0.033 s until no round is running, so dialogs never interrupt play.
	/// </summary>
	IEnumerator LoginMessages(){
		while(playing)
			yield return new WaitForSeconds(0.033f);

		//Login to social media services and check for messages
		(GetComponent("SocialMediaSetup") as SocialMediaSetup).Setup();

		//Display the Android request for a rating
		if(PreviewLabs.PlayerPrefs.GetInt("RejectAndroidRating") == 0 && Application.internetReachability != NetworkReachability.NotReachable && PreviewLabs.PlayerPrefs.GetInt("AThemeUnlocked") == 1)
			EtceteraAndroid.showAlert("Rate Our Game","If you like playing with BALLS and want more updates, please consider rating our game 5 Stars :)!","RATE","NEVER");
		
		//Tell users we're sorry if they earned balls from Amazom
		if(PreviewLabs.PlayerPrefs.GetInt("AmazonBonusBalls") > 0){
			EtceteraAndroid.showAlert("Our Apologies","We're very sorry if you updated to 2.1 and your data was erased or you were unable to play AGWB. This was a mistake on our part and is completely unacceptable. We've gifted you " + PreviewLabs.PlayerPrefs.GetInt("AmazonBonusBalls").ToString() + " balls in this update, and hope this will allow you to regain some (if not all) your progress.\n  -The Blue Lantern Games Team","OK");
			PreviewLabs.PlayerPrefs.SetInt("Points",PreviewLabs.PlayerPrefs.GetInt("Points") + PreviewLabs.PlayerPrefs.GetInt("AmazonBonusBalls"));
			PreviewLabs.PlayerPrefs.SetInt("AmazonBonusBalls",0);
		}
	}
	
	
	/// <summary>
	/// Abandons the current round without scoring. It adds the played time to the statistics, keeps
	/// the spawner's objects on screen, returns to the loading spawner and then the theme spawner,
	/// and hides the clock.
	/// </summary>
	public void Reset(){
		foreach(MessageDisplay message in pointsMessages){
			message.fadeOut();
		}
		scoreMessage.fadeOut();

		// Time is split between tilt and touch totals only until both exceed 600 seconds; at that
		// point Equal is set to 1 and this split stops being recorded.
		if(PreviewLabs.PlayerPrefs.GetInt("Equal") == 0 && PreviewLabs.PlayerPrefs.GetInt("TutorialOn") == 0){
			if(PreviewLabs.PlayerPrefs.GetInt("TiltMode",0) != 0)
				PreviewLabs.PlayerPrefs.SetFloat("TiltTime",PreviewLabs.PlayerPrefs.GetFloat("TiltTime")+ GameTimer);
			else
				PreviewLabs.PlayerPrefs.SetFloat("TouchTime",PreviewLabs.PlayerPrefs.GetFloat("TouchTime")+GameTimer);

			if(PreviewLabs.PlayerPrefs.GetFloat("TiltTime") > 600 && PreviewLabs.PlayerPrefs.GetFloat("TouchTime") > 600)
				PreviewLabs.PlayerPrefs.SetInt("Equal",1);
		}

		// The float total keeps fractions across rounds; TotalTime is its rounded integer copy.
		PreviewLabs.PlayerPrefs.SetFloat("TotalTimeFloat",PreviewLabs.PlayerPrefs.GetFloat("TotalTimeFloat") + GameTimer);
		PreviewLabs.PlayerPrefs.SetInt("TotalTime",Mathf.RoundToInt(PreviewLabs.PlayerPrefs.GetFloat("TotalTimeFloat")));
		GameTimer = 0;
		
		
		// Appended rather than replaced, so objects preserved from a previous round stay tracked.
		PreservedObjects = PreservedObjects.Concat(Spawner.spawner.PreserveObjects());
		
		
		SetSpawner(loadingSpawnSystem);
		LoadSpawner();
		
		playing = false;
		
		if(gameover)
			wasGameover = true;

		// An Escaping flag of 1 counts the abandoned round as finished for the playcount in
		// SetupGame, and the flag is cleared.
		if(PreviewLabs.PlayerPrefs.GetInt("Escaping") == 1){
			wasGameover = true;
			PreviewLabs.PlayerPrefs.SetInt("Escaping",0);
		}



		gameover = false;
		
		// Runs after the loading spawner is set up, so the theme system can pick the spawner for
		// the next round.
		themeSystem.LoadThemeSpawner();

		waitForNewSpawner = false;
		
		if(gun.active){
			gunScript.ClearActiveBullets();
			gunScript.TurnOff();
		}
		
		
		timer.active = false;
	}

	public void TutorialFade(){
		if(gun.active){
				gunScript.TurnOff();
		}
	}
	
	/// <summary>
	/// Destroys every preserved object and empties the list; the entries are read as GameObjects.
	/// </summary>
	public void ClearPreserved(){
		int num = PreservedObjects.length;
		
		for(int i = 0; i < num; i++){
			Destroy(PreservedObjects[i] as GameObject);
		}
		PreservedObjects.Clear();
	}

	
	/// <summary>
	/// Ends a round. It shows the score messages, swaps the previously preserved objects for the
	/// spawner's current ones, and clears the round flags before the gun is turned off. Outside the
	/// tutorial it then computes the best time, the balls earned and the analytics, and finally
	/// loads the loading spawner.
	/// </summary>
	public void SetGameOver(){

		if(PreviewLabs.PlayerPrefs.GetInt("TutorialOn") == 0){
			foreach(MessageDisplay message in pointsMessages){
				message.SetColor(mainMenu.GetColor());
				message.fadeIn();
			}

			scoreMessage.SetColor(mainMenu.GetColor());
			scoreMessage.fadeIn();
		}
		
		ACS.CheckGameOver();
		ClearPreserved();
		// ClearPreserved runs first, so leftovers from the previous round are destroyed before
		// this round's objects are kept.
		PreservedObjects = Spawner.spawner.PreserveObjects();
		gameover = true;
		wasGameover = true;
		playing = false;
		
		// TurnOff saves this round's shots under "BulletsFired" before the payout reads them.
		if(gun.active)
			gunScript.TurnOff();
		
		if(PreviewLabs.PlayerPrefs.GetInt("TutorialOn") == 0){
			finalTime = Mathf.RoundToInt(GameTimer);

			bool newHighScore = false;
			int bestTime = 0;

			// Best times are keyed by leaderboard name and difficulty, prefixed with the player's
			// alias when authenticated or with System otherwise, so each account and mode keeps
			// its own record.
			if(GameCenterBinding.isPlayerAuthenticated()){
				bestTime = PreviewLabs.PlayerPrefs.GetInt(GameCenterBinding.playerAlias() + "HighTime" + PreviewLabs.PlayerPrefs.GetString("LeaderboardGC") + PreviewLabs.PlayerPrefs.GetInt("DifficultyMode"));
				if(finalTime > bestTime){
					newHighScore = true;
					bestTime = finalTime;
					PreviewLabs.PlayerPrefs.SetInt(GameCenterBinding.playerAlias() + "HighTime" + PreviewLabs.PlayerPrefs.GetString("LeaderboardGC") + PreviewLabs.PlayerPrefs.GetInt("DifficultyMode"),bestTime);
				}
			}
			else{
				bestTime = PreviewLabs.PlayerPrefs.GetInt("SystemHighTime" + PreviewLabs.PlayerPrefs.GetString("LeaderboardGC") + PreviewLabs.PlayerPrefs.GetInt("DifficultyMode"));
				if(finalTime > bestTime){
					newHighScore = true;
					bestTime = finalTime;
					PreviewLabs.PlayerPrefs.SetInt("SystemHighTime" + PreviewLabs.PlayerPrefs.GetString("LeaderboardGC") + PreviewLabs.PlayerPrefs.GetInt("DifficultyMode"),bestTime);
				}
			}

			float newPoints = 0;
			int finalPoints = 0;
			int bonus = 0;
			int overtimePenalty = 0;

			int bulletsUsed = PreviewLabs.PlayerPrefs.GetInt("BulletsFired");

			// Example for GameTimer 185.4 (rounded to 185), 150 bullets and DifficultyMode 1: the
			// base is 185 / 10 * 10 = 180 and the bonus is (185 / 60)^2 = 9. The overtime penalty
			// is (65 / 60)^2 = 1, leaving 8, which times 10 is 80. Since 150 < 3 * 60, 50 * 185 /
			// 60 = 154 is added, giving 234. Then (180 + 234) * 1.5 = 621, which rounds down to
			// the nearest 10 as 620.
			finalPoints = ((Mathf.RoundToInt(GameTimer)) / 10) * 10;

			bonus = ((Mathf.RoundToInt(GameTimer)/60) * (Mathf.RoundToInt(GameTimer)/60));
			
			if(GameTimer > 120){
				overtimePenalty = ((Mathf.RoundToInt(GameTimer-120) / 60) * (Mathf.RoundToInt(GameTimer-120)/60));
				bonus-=overtimePenalty;
			}
			
			bonus *= 10;
			
			// Fewer bullets than 60 per full minute earns the larger bonus; fewer than 90 per
			// minute earns half of it.
			if(bulletsUsed < ((Mathf.RoundToInt(GameTimer) / 60) * 60))
				bonus += 50 * Mathf.RoundToInt(GameTimer) / 60;
			else if(bulletsUsed < ((Mathf.RoundToInt(GameTimer) / 60) * 90))
				bonus += 25 * Mathf.RoundToInt(GameTimer) / 60;

			
			// The multiplier is 1 + 0.5 per difficulty step, so 1, 1.5 and 2 for modes 0 to 2.
			newPoints = Mathf.RoundToInt((finalPoints + bonus) * ((PreviewLabs.PlayerPrefs.GetInt("DifficultyMode")  * 0.5f) + 1));
			newPoints -= (newPoints % 10);
			
			// Balls are credited only in the endless mode, when Level is 0.
			if(PreviewLabs.PlayerPrefs.GetInt("Level") == 0 && PreviewLabs.PlayerPrefs.GetInt("TutorialOn") == 0)
				PreviewLabs.PlayerPrefs.SetInt("Points",PreviewLabs.PlayerPrefs.GetInt("Points") + Mathf.RoundToInt(newPoints));
			
			// The stored balance is clamped to the range 0 to 99999.
			if(PreviewLabs.PlayerPrefs.GetInt("Points") < 0)
				PreviewLabs.PlayerPrefs.SetInt("Points",0);
			
			if(PreviewLabs.PlayerPrefs.GetInt("Points") > 99999)
				PreviewLabs.PlayerPrefs.SetInt("Points",99999);
			

			scoreMessage.text = (finalTime/60) + " min, " + (finalTime%60) + " sec - BEST: " + (bestTime/60) + " min, " + (bestTime%60) + " sec";

			//Update Leaderboards
			(GetComponent("SocialMediaSetup") as SocialMediaSetup).SetScore(finalTime);
			
			// Adds the final time to the round's analytics parameters; EndTimedEvent below ends
			// the Played Game event with them.
			playHash.Add("Score",finalTime.ToString());
			if(newHighScore){
				//Track new high scores
				FlurryBinding.logEvent("Got High Score", false);
			}
			
			string difficulty = null;
			// A DifficultyMode outside 0 to 2 leaves the label null.
			switch(PreviewLabs.PlayerPrefs.GetInt("DifficultyMode")){
				case 0:
				difficulty = "normal";
				break;
				case 1:
				difficulty = "hard";
				break;
				case 2:
				difficulty = "insane";
				break;
			}
			
			Dictionary<string,string> hash = new Dictionary<string,string>();
			hash.Add("Score",finalTime.ToString());
			FlurryBinding.logEventWithParameters(PreviewLabs.PlayerPrefs.GetString("CurrentTheme") + ", " + difficulty,hash,false);
			
			// Counts the earned balls up on screen.
			StartCoroutine(ScrollFinalTime((int)newPoints));
			
			if(PreviewLabs.PlayerPrefs.GetInt("FirstPoints") == 0 && newPoints > 0){
				PreviewLabs.PlayerPrefs.SetInt("FirstPoints",1);
				EtceteraAndroid.showAlert("You've just earned "+newPoints.ToString() + " balls!","You can unlock new levels with these on the level select menu by tapping their lock symbols.","OK");
			}
			if(PreviewLabs.PlayerPrefs.GetInt("First500Points") == 0 && newPoints >0 && PreviewLabs.PlayerPrefs.GetInt("Points") > 500){
				PreviewLabs.PlayerPrefs.SetInt("First500Points",1);
				EtceteraAndroid.showAlert("Unlock new levels!","You've earned enough balls to unlock the CLASSIC level! Tap it on the level select menu to unlock it!","OK");
			}
		}
		
		timer.active = false;
		
		// Ends the timed analytics event begun in SetupGame; the hash is cleared afterwards, ready
		// for the next round.
		FlurryBinding.endTimedEvent("Played Game",playHash);
		playHash.Clear();

		//Change spawner back to defaults
		SetSpawner(loadingSpawnSystem);
		LoadSpawner();
	}
	
	/// <summary>
	/// Each step adds 3% of the total, with a minimum of 1. For example 620 points step by 18 every
	/// 0.03 s. Totals of 10 or less wait an extra 0.1 s per step, so they count visibly. A total of
	/// 0 leaves the text unchanged.
	/// </summary>
	public IEnumerator ScrollFinalTime(int points){
		int pointsCounted = 0;
		while(pointsCounted < points){
			pointsCounted += (int)(Mathf.Clamp(points * 0.03f,1.0f,99999.0f));
			pointsMessages[0].text = "" + pointsCounted;
			
			if(points <= 10)
				yield return new WaitForSeconds(0.1f);
			yield return new WaitForSeconds(0.03f);
		}
	}
	
	/// <summary>
	/// Whether three touches were down on the previous frame; Update uses it to toggle the readout
	/// only once per gesture.
	/// </summary>
	bool wasThreeFingers = false;
	public bool ShowFPS = false;

	public string playEvent;
	/// <summary>
	/// Parameters of the timed Played Game event; they are filled in SetupGame and cleared in
	/// SetGameOver.
	/// </summary>
	public Dictionary<string,String> playHash;

	private float lastInterval;
	private int frames = 0; 
	/// <summary>
	/// Length in real seconds of each FPS sampling window.
	/// </summary>
	private float updateInterval = 0.5F; 
	
	public int themeIndex = 0;
	public int cannonIndex;
	
	private TextMesh FPSText;

	/// <summary>
	/// True when the last round ended by game over or escape; the next SetupGame then counts a new
	/// play and resets it.
	/// </summary>
	private bool wasGameover = true;

	public MessageDisplay[] pointsMessages;

	/// <summary>
	/// Starts a round. It hides the score messages, loads the chosen spawner, destroys the
	/// preserved leftovers and centres the manager. It then resets the timer and time scale,
	/// activates the gun and arms the first powerup.
	/// </summary>
	public void SetupGame(){
		foreach(MessageDisplay message in pointsMessages){
			message.fadeOut();
		}
		scoreMessage.fadeOut();
		pointsMessages[0].text = "0";
		
		LoadSpawner();
		ClearPreserved();
		
		Vector3 managerPosition = gameObject.transform.position;
		managerPosition.x = 0;
		gameObject.transform.position = managerPosition;
		ACS.Setup(null);
		
		if(gun.active)
			gunScript.TurnOff();
		
		// The timer object is enabled while time is stopped; then the time scale is set to
		// TimeScale, after GameTimer is zeroed.
		Time.timeScale = 0;
		timer.active = true;
		
		TimerMaterial = timer.renderer.material;
		GameTimer = 0;
		Time.timeScale = TimeScale;
		playing = true;
		
		gunScript.Activate();
		
		//Setup powerups
		powerupSystem.KillPowerup();
		// The first powerup comes after between 45 and 75 seconds with the default fields; a
		// random value of 0.5, for example, gives 45 + 0.5 * 30 = 60.
		nextPowerupTime = powerupMinTime + UnityEngine.Random.value * powerupRandTime;

		//Setup "playcount" for current theme
		if(wasGameover && PreviewLabs.PlayerPrefs.GetInt("TutorialOn") == 0){
			PreviewLabs.PlayerPrefs.SetInt(PreviewLabs.PlayerPrefs.GetString("CurrentTheme") + "Playcount",PreviewLabs.PlayerPrefs.GetInt(PreviewLabs.PlayerPrefs.GetString("CurrentTheme") + "Playcount") + 1);
			PreviewLabs.PlayerPrefs.SetInt("TotalPlaycount",PreviewLabs.PlayerPrefs.GetInt("TotalPlaycount") + 1);
			wasGameover = false;
		}
		
		// Reset tracking
		(GetComponent("SocialMediaSetup") as SocialMediaSetup).Reset();


		
		// Start also creates the hash. This null check covers a round begun before Start has run.
		if(playHash == null)
			playHash = new Dictionary<string,String>();
		playHash.Clear();
		playHash.Add("Theme",PreviewLabs.PlayerPrefs.GetString("CurrentTheme"));
		string difficulty = null;
		switch(PreviewLabs.PlayerPrefs.GetInt("DifficultyMode")){
		case 0:
			difficulty = "normal";
			break;
		case 1:
			difficulty = "hard";
			break;
		case 2:
			difficulty = "insane";
			break;
		}
		playHash.Add("Difficulty",difficulty);
		FlurryBinding.logEventWithParameters("Played Game",playHash,true);
	}
	
	// Update is called once per frame
	public void Update () {
		// Frames are counted in real time so that the FPS readout ignores Time.timeScale.
		frames++;
		
		foreach(MessageDisplay message in pointsMessages){
			message.Update();
		}
		scoreMessage.Update();
		
		// Every 0.5 s of real time, FPS is frames divided by the elapsed time; for example 15
		// frames in 0.5 s gives 30.
		float timeNow = Time.realtimeSinceStartup;
		if (timeNow > lastInterval + updateInterval) 
        {
			float fps = frames / (timeNow - lastInterval);
            frames = 0;
            lastInterval = timeNow;
			FPSText.text = fps.ToString("f2") + " / " + Time.fixedDeltaTime + " / " + Time.timeScale;
			Color fpsColor = FPSText.renderer.material.color;
			fpsColor.a = (ShowFPS) ? 1 : 0;
			FPSText.renderer.material.color = fpsColor;
			//If the app slows down, drop a frame (MAX frame rate = 60 fps, 0.01666x)
			if(fps < 20.0f && PreviewLabs.PlayerPrefs.GetInt("Authenticating") == 0 && Time.fixedDeltaTime < 0.04f)
				Time.fixedDeltaTime = 0.04f;
		}
		
		// Toggles the FPS readout once when three fingers come down, not again while they stay.
		if(Input.touchCount == 3 && !wasThreeFingers)
			ShowFPS = !ShowFPS;
		if(Input.touchCount == 3)
			wasThreeFingers = true;
		else
			wasThreeFingers = false;
		
		// In level mode, a finished spawn sequence completes the level once; waitForNewSpawner
		// blocks this branch from repeating until the next LoadSpawner call.
		if(PreviewLabs.PlayerPrefs.GetInt("Level") == 1 && Spawner.spawner.SequenceOver() && !waitForNewSpawner && playing && !waitForNewSpawner){
			levelSystem.LevelCompleted();
			Spawner.spawner.PrepareShutdown();
			waitForNewSpawner = true;
		}
		
		// Volume follows the preference every frame except while changeSong is true.
		if(!changeSong)
			music.volume = PreviewLabs.PlayerPrefs.GetFloat("Volume");
	}
	
	/// <summary>
	/// Drives the round in physics time: the clock, the spawner, the fading timer, pruning of
	/// preserved objects, achievements, powerups and the clock text.
	/// </summary>
	public void FixedUpdate () {
		
		
		// The walls are re-enabled every physics step if anything has disabled them.
		if(!leftWall.active)
			leftWall.active = true;
		if(!rightWall.active)
			rightWall.active = true;
		
		// Keeps the manager, and so the walls parented to it, at x 0.
		if(gameObject.transform.position.x != 0){
			Vector3 managerPosition = gameObject.transform.position;
			managerPosition.x = 0;
			gameObject.transform.position = managerPosition;
		}
		
		if(IsPlaying())
			GameTimer += Time.deltaTime;
		
		if(!waitForNewSpawner){
			Spawner.spawner.SetTime(GameTimer);
			Spawner.spawner.UpdateSpawner();
		}
		
		// After game over or outside a round the timer fades out at one alpha unit per second.
		if(gameover || (TimerMaterial.color.a > 0 && !playing)){
			if( TimerMaterial.color.a > 0){
				Color newColor = TimerMaterial.color;
				newColor.a -= Time.deltaTime;
				TimerMaterial.color = newColor;
			}
		}
		
		// Entries that were destroyed elsewhere are dropped, inactive ones are destroyed and
		// dropped, and i steps back after each removal so that no element is skipped.
		if(PreservedObjects != null){
			if(PreservedObjects.length > 0){
				for(int i = 0; i < PreservedObjects.length; i++){
					if((PreservedObjects[i] as GameObject) == null){
						PreservedObjects.RemoveAt(i);
						i--;
					}
					else if(!(PreservedObjects[i] as GameObject).active){
						Destroy(PreservedObjects[i] as GameObject);
						PreservedObjects.RemoveAt(i);
						i--;
					}
				}
			}
		}
		
		ACS.Update(GameTimer, 0, playing);
		
		//Powerup checks
		if(!playing)
			return;
		
		nextPowerupTime -= Time.deltaTime;
		if(nextPowerupTime <= 0){
			if(PreviewLabs.PlayerPrefs.GetString("CurrentTheme") == "bubblegumOdyssey"){
				powerupSystem.SpawnPowerup();
			}
			// The very large added constant keeps the countdown from reaching zero again within a
			// round, so at most one powerup attempt happens per round; SetupGame rearms it.
			nextPowerupTime = powerupMinTime + UnityEngine.Random.value * powerupRandTime + 1000000000000;
		}

		
		int tTimer = (int)GameTimer;


		// In the tutorial the clock counts down from 30.
		if(PreviewLabs.PlayerPrefs.GetInt("TutorialOn") == 1)
			tTimer = 30 - tTimer;
		// The clock's alpha is animated only in endless mode. Outside the tutorial it always fades
		// in; in the tutorial it fades in while HideClock is 0 and more than 1 second remains.
		if(PreviewLabs.PlayerPrefs.GetInt("Level") == 0){
			if(PreviewLabs.PlayerPrefs.GetInt("TutorialOn") == 0 || (PreviewLabs.PlayerPrefs.GetInt("HideClock") == 0 && tTimer > 1)){
				if(TimerMaterial.color.a < 1){
					Color newColor = TimerMaterial.color;
					newColor.a += Time.deltaTime;
					TimerMaterial.color = newColor;
				}
			}
			else if(PreviewLabs.PlayerPrefs.GetInt("TutorialOn") != 0 || tTimer <= 1){
				// With HideClock set to 1 the clock is hidden at once instead of fading.
				if(PreviewLabs.PlayerPrefs.GetInt("HideClock") == 1){
					Color newColor = TimerMaterial.color;
					newColor.a = 0;
					TimerMaterial.color = newColor;
				}
				if(TimerMaterial.color.a > 0){
					Color newColor = TimerMaterial.color;
					newColor.a -= Time.deltaTime;
					TimerMaterial.color = newColor;
				}
			}
		}
		
		//Time info for GC
		mainMenu.SetGameTime((tTimer / 60).ToString() + ":" + Mathf.RoundToInt(tTimer / 10) % 6 + "" + (tTimer % 10));
		
		// Formats the time as minutes, tens of seconds and seconds; for example 125 gives 2, then
		// 12 % 6 = 0, then 5, which reads "2:05".
		TimerText.text = (tTimer / 60).ToString() + ":" + (Mathf.RoundToInt(tTimer / 10) % 6) + "" + (tTimer % 10);
	}
	
	
	/// <summary>
	/// Null entries in pointsMessages are skipped.
	/// </summary>
	public void OnGUI () {
		
		foreach(MessageDisplay message in pointsMessages){
			if(message == null)
				continue;
			
			message.Draw();
		}
		
		scoreMessage.Draw();
		
	}
	
	public void ClearBullets(){
		gunScript.ClearActiveBullets();
	}
	
	/// <summary>
	/// Caches the sibling components and starts with the loading spawner. Start and the update
	/// methods read these fields, so this has to run before them.
	/// </summary>
	public void Main(){
		ACS = (GetComponent("AchievementManager") as AchievementManager).achievementSystem;
		Spawner = loadingSpawnSystem.GetComponent("SpawnSystem") as SpawnSystem;
		themeSystem = GetComponent("ThemeSystem") as ThemeSystem;
		mainMenu = GetComponent("MainMenu") as MainMenu;
		levelSystem = GetComponent("LevelSelectScreen") as LevelSelectScreen;
		music = GetComponent("AudioSource") as AudioSource;
		powerupSystem = GetComponent("PowerupSystem") as PowerupSystem;
	}

}
