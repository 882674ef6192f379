/*
 * Keeps the ordered list of theme prefabs, runs the timed crossfade between them and pushes the
 * active theme's colour, music and leaderboard settings to other components. Awake gathers
 * preloaded and loaded themes, sorts them by placement and builds one slide per visible theme,
 * which Start hands to the theme UI. FixedUpdate acts as a small state machine: switchTimer counts
 * down the current theme's lifetime, then changeTimer fades toward nextThemeIndex and ChangeTheme
 * swaps it in. SelectTheme and the name-based overloads route outside requests through the same
 * index, and indexes past the end wrap by modulo.
 */
using UnityEngine;
using System;
using System.Collections;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

[System.Serializable]
public class ThemeSystem : MonoBehaviour {
		
		public GameObject[] PreloadedThemes;	// Separated, so we can add themes in later
		/// <summary>
		/// Preloaded plus loaded theme GameObjects; after Awake sorts them, every index used
		/// elsewhere refers to this order.
		/// </summary>
		public UnityScript.Lang.Array Themes;
		
		/// <summary>
		/// Length of a crossfade in seconds; changeTimer starts here and counts down to zero.
		/// </summary>
		public float ChangeTime = 2f;
		
		public int StartingTheme;
		
		public AudioSource MusicSource;
		
		public bool Static = false;
		
		private Theme currTheme;
		public int currThemeIndex;
		/// <summary>
		/// Theme the running or next crossfade ends on.
		/// </summary>
		private int nextThemeIndex;
		/// <summary>
		/// A value above zero means a crossfade is in progress, and FixedUpdate skips the lifetime
		/// countdown until it ends.
		/// </summary>
		public float changeTimer;
		/// <summary>
		/// Limits automatic returns to StartingTheme to at most one per second.
		/// </summary>
		private float restoreTimer;
		/// <summary>
		/// Overwritten in Awake with the starting theme's lifetime.
		/// </summary>
		private float switchTimer = 4;
		
		private ThemeSlide[] slides;
		
		private MainMenu mainMenu;
		private GameManager gm;
		private ThemeUI themeUI;
		
		private int numHidden;
		
		private LevelSelectScreen levelSystem;
		
		public Color currColor = Color.black;
		
		public virtual int CurrentIndex (){
			return currThemeIndex;
		}
		
		/// <summary>
		/// Relocks themes whose Unlock flag is false by zeroing their stored unlock key; unlocked
		/// themes keep their stored value.
		/// </summary>
		public virtual void  Reset (){		
		
		for (int i=0; i<Themes.length; i++){
			Theme theme = ((Themes[i] as GameObject).GetComponent("ThemeScript") as ThemeScript).theme; 
			if (theme.Unlock == false){
				PlayerPrefs.SetInt("ThemeUnlocked"+theme.Name,0);
			}
		}
		
		}
		
		public virtual void Awake (){
			
			Themes = new UnityScript.Lang.Array();
			
			foreach (GameObject t in PreloadedThemes) {
				Themes.Add(t);
			}					
						
						if(Application.isWebPlayer)
						StartCoroutine(LoadExternalThemes());
						else
						LoadDownloadedThemes();
						
			if (Themes.length>0){
				
				// Sorts ascending by placement through CompareThemes, so the slide loop below and
				// StartingTheme index this order.
				Themes.Sort((a, b) => CompareThemes(a as GameObject, b as GameObject));

				// Hidden themes must sort to the end, since only the first Themes.length -
				// numHidden entries get slides; each hidden theme is counted once.
				foreach (GameObject t in Themes)
					if ((t.GetComponent("ThemeScript") as ThemeScript).theme.Hide)
						numHidden++;
				slides = new ThemeSlide[Themes.length - numHidden];
						
					// Each visible theme is selected in turn, which preps it and rewrites the
					// stored leaderboard keys, so after the loop nextThemeIndex points at the last
					// slide.
					for (int i=0; i<Themes.length-numHidden; i++){
							slides[i] = ((Themes[i] as GameObject).GetComponent("ThemeScript") as ThemeScript).theme.GetSlide();
							slides[i].themeIndex = i;
							
							DontDestroyOnLoad(Themes[i] as GameObject);
							
							SelectTheme(i);
						}
						
						
						// An out-of-range start falls back to the first theme, e.g. 5 with 3
						// themes becomes 0.
						if (StartingTheme >= Themes.length)
								StartingTheme = 0;
						
						var startTheme = Themes[StartingTheme] as GameObject;
						var startThemeObject = startTheme.GetComponent("ThemeScript") as ThemeScript;
						currTheme = startThemeObject.theme;
						currThemeIndex = StartingTheme;
						switchTimer = currTheme.GetLifetime();
						
						changeTimer = 0;	
						restoreTimer = 0;
						
						// SelectTheme finds changeTimer at zero and sets it to ChangeTime, so the
						// first FixedUpdate starts a crossfade back to StartingTheme.
						if (PlayerPrefs.GetInt("ForceTutorial") == 0){
						SelectTheme(StartingTheme);
						currTheme.Fade(1.0f);
						}
						
					} else
				print("No themes loaded");
			
		}
		
		/// <summary>
		/// Orders by ascending placement; if either object lacks a ThemeScript the pair compares
		/// equal.
		/// </summary>
		public virtual int CompareThemes (GameObject a , GameObject b){
                           var scriptA = a.GetComponent("ThemeScript") as ThemeScript;
                            var scriptB = b.GetComponent("ThemeScript") as ThemeScript;
                 
                            if (scriptA == null || scriptB == null) {
								return 0;
                            }
							
							return scriptA.theme.placement.CompareTo(scriptB.theme.placement);
			
		}
		
		
		
		public virtual void  Start (){
			
			// Needs slides from Awake and themeUI from Main.
			themeUI.SetSlides(slides);
		}
		
		public virtual void  Update (){
			
			// Each frame while the shown colour differs from the theme colour, SwitchColors moves
			// it another step.
			if (currColor != currTheme.GetColor())
				SwitchColors();
			
			
		}
		
		public virtual void  FixedUpdate (){
			
			// Reloads the current theme's songs every fixed step unless the tutorial is forced.
			if (PlayerPrefs.GetInt("ForceTutorial") == 0)
				gm.LoadSong(currTheme.Music, currTheme.BulletMusic);
			
			if (Static == true)
				return;
			
			if (changeTimer > 0) {
				// The ratio falls from 1 toward 0, e.g. ChangeTime 2 and changeTimer 1.5 gives
				// Fade(0.75).
				currTheme.Fade( changeTimer / ChangeTime);
				
				
				changeTimer -= Time.deltaTime;
				if(changeTimer < 0)
				{
					ChangeTheme(nextThemeIndex);
					currTheme.Fade(1.0f);
					switchTimer = currTheme.Lifetime;
					
					// With progression off, one completed change freezes automatic cycling.
					if(PlayerPrefs.GetInt("Progression") == 0)
						Static = true;
					
				}
				
			}else{
				switchTimer -= Time.deltaTime;
				
				if (switchTimer < 0){
					print("Changing Theme");
					// Advances by one and wraps over the full list, hidden themes included, e.g.
					// index 3 of 4 becomes 0.
					nextThemeIndex = currThemeIndex + 1;
					if(nextThemeIndex >= Themes.length)
						nextThemeIndex = nextThemeIndex % Themes.length;
					((Themes[nextThemeIndex] as GameObject).GetComponent("ThemeScript") as ThemeScript).theme.PrepTheme();
					changeTimer = ChangeTime;
				}
			}
			
			// While frozen or with progression off, once no fade is running and restoreTimer has
			// run out, a fade back to StartingTheme is scheduled.
			if (Static == true || PlayerPrefs.GetInt("Progression") == 0){
				if (restoreTimer > 0)
				restoreTimer -= Time.deltaTime;
				if (changeTimer <= 0 && restoreTimer <= 0 ){
				nextThemeIndex = StartingTheme;
				changeTimer = ChangeTime;
				restoreTimer = 1;
				}
				
			}
			
		}
		
		public virtual void  ClearStatic (){
			Static = false;
		}
		
		/// <summary>
		/// Only indexes at or above Themes.length wrap, e.g. 5 with 4 themes becomes 1.
		/// </summary>
		public virtual void  SelectTheme ( int index  ){
			
			if (Themes == null)
				return;
			
			if (index >= Themes.length)
				index %= Themes.length;
			
			nextThemeIndex = index;
			
			Theme theme = ((Themes[nextThemeIndex] as GameObject).GetComponent("ThemeScript") as ThemeScript).theme;
			theme.PrepTheme();
			
			
			PlayerPrefs.SetString("LeaderboardGC",theme.GamecenterBoardID);
			// The second leaderboard ID is taken from the theme's array at the stored difficulty
			// mode.
			PlayerPrefs.SetString("LeaderboardOF",theme.OpenfeintBoardID[PlayerPrefs.GetInt("DifficultyMode")]);
			PlayerPrefs.SetString("CurrentTheme",theme.Name);
			
			
			Static = false;
			
			// A selection made during a fade only retargets nextThemeIndex and keeps the running
			// timer.
			if (changeTimer <= 0)
				changeTimer = ChangeTime;
			
		}
		
		public virtual void  SelectTheme ( String _themeName  ){
			SelectTheme(GetThemeIndex(_themeName));
		}
		
		public virtual void  SelectThemeObject ( int index , GameObject _object  ){
			
			if (index >= Themes.length)
				index %= Themes.length;
			
			((Themes[index] as GameObject).GetComponent("ThemeScript") as ThemeScript).theme.LoadObject(_object);
			
		}
		
		public virtual void  SelectThemeObject ( String _themeName , GameObject _object  ){
			SelectThemeObject(GetThemeIndex(_themeName), _object);
		}
		
		public virtual Color GetColor ( int index , GameObject _object  ){
			return ((Themes[index] as GameObject).GetComponent("ThemeScript") as ThemeScript).theme.GetColor();
		}
		
		public virtual Color GetColor ( String _themeName , GameObject _object ){
			return GetColor(GetThemeIndex(_themeName), _object);
		}
		
		public virtual Texture GetTexture ( int index , GameObject _object  ){
			
			if (index >= Themes.length)
				index %= Themes.length;
			
			return ((Themes[index] as GameObject).GetComponent("ThemeScript") as ThemeScript).theme.GetTexture(_object);
			
		}
		
		public virtual Texture GetTexture ( String _themeName , GameObject _object  ){
			return GetTexture(GetThemeIndex(_themeName), _object);
		}
		
		/// <summary>
		/// Returns the first theme whose Name matches exactly, or -1 when none does.
		/// </summary>
		public virtual int GetThemeIndex ( String _themeName  ){
			
			for (int i=0;i<Themes.length;i++){
				if (_themeName == ((Themes[i] as GameObject).GetComponent("ThemeScript") as ThemeScript).theme.Name)
					return i;
			}
			
			return -1;
			
		}
		
		public virtual void  ChangeTheme ( int index  ){
			
			if (index >= Themes.length)
				index %= Themes.length;
			
			currTheme = ((Themes[index] as GameObject).GetComponent("ThemeScript") as ThemeScript).theme;
			
			currTheme.LoadTheme(MusicSource,gm);

			// For each of the three values of y, the flag is set if every theme's stored high time
			// under that y, keyed by player alias or "System", is at least 900.
			if (PlayerPrefs.GetInt("AllOver15") == 0){
				for(int y = 0; y < 3; y++){
					bool allOver = true;
					foreach(GameObject themeTester in Themes){
						Theme thisTheme = (themeTester.GetComponent("ThemeScript") as ThemeScript).theme;
						if(PlayerPrefs.GetInt((GameCenterBinding.isPlayerAuthenticated()? GameCenterBinding.playerAlias() : "System") + "HighTime" + thisTheme.GamecenterBoardID + y) < 900){
							allOver = false;
						}
					}
					if(allOver){
						PlayerPrefs.SetInt("AllOver15", 1);
					}
				}
				
			}
			
			// Updated last, so the lifetime countdown in FixedUpdate advances from the theme just
			// loaded.
			currThemeIndex = index;
			
		}

		
		public virtual void  LoadThemeSpawner (){
			currTheme.LoadSpawner(gm);
		}
		
		public virtual void  SwitchColors (){
			
			// Moves a tenth of the remaining distance per call, so it approaches the target
			// gradually.
			currColor = Color.Lerp (currColor, currTheme.GetColor(), 0.1f);
			mainMenu.SetColor(currColor);
			
			gm.SetColor(currColor);
	
			levelSystem.SetColor(currColor);
			
		}
		
		public virtual void  LoadDownloadedThemes (){
			
			// Adds only objects under the Resources "Themes" folder that have a ThemeScript marked
			// Active.
			UnityEngine.Object[] themes = Resources.LoadAll("Themes", typeof(GameObject));
			
			foreach (UnityEngine.Object t in themes) {
				GameObject th = t as GameObject;
				
				
				var scriptA = th.GetComponent("ThemeScript") as ThemeScript;
				if (scriptA != null && scriptA.theme.Active == true){
				Themes.Add(th);
				}
				
			}
			
		}
		
		/// <summary>
		/// StartCoroutine runs this up to the yield inside Awake; the rest runs later, so the theme
		/// is appended after sorting and slide building and gets no slide.
		/// </summary>
		public virtual IEnumerator LoadExternalThemes (){
			
			string url = "http://themes.example/files/Theme.assetbundle";
			WWW www = new WWW(url);	
			
			yield return www;
			
			AssetBundle bundle = www.assetBundle;
			
			if (bundle != null){
			
				GameObject obj = bundle.Load("PsychoTheme") as GameObject;
				obj.name = "PsychoDL";
				ThemeScript script = obj.GetComponent("ThemeScript") as ThemeScript;
				
				
				ThemeObject[] objs = script.theme.Objects;
				ThemeObject[] coll = ((Themes[0] as GameObject).GetComponent("ThemeScript") as ThemeScript).theme.Objects;
					
				// Copies prefabs by position from the first theme's objects, so that theme needs
				// at least as many objects as the bundle's theme.
				for (int i=0 ; i<objs.Length ; i++){
					objs[i].prefab = coll[i].prefab;
				}
				
				GameObject g = GameObject.Instantiate( obj ) as GameObject;
				DontDestroyOnLoad(g);
				
				Themes.Add(g);
				
			}
			

		}
		
		/// <summary>
		/// Looks up the sibling components that Start, FixedUpdate, ChangeTheme and SwitchColors
		/// use; they must be set before those methods run.
		/// </summary>
		public virtual void  Main () {
			mainMenu = GetComponent("MainMenu") as MainMenu;
			gm = GetComponent("GameManager") as GameManager;
			themeUI = GetComponent("ThemeUI") as ThemeUI;
			levelSystem = GetComponent("LevelSelectScreen") as LevelSelectScreen;
		}
}
