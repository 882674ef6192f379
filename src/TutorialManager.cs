/*
 * Runs an interactive tutorial on top of GameManager. PlayerPrefs keys act as shared state with
 * other components: TutorialOn, the Tutorial step counter, and the Continue, Exit and Restart
 * requests. Setup switches to the tutorial theme, starts play and fades in the menu messages.
 * Update then moves through MessageDisplay steps with IterateMessages, driven by the tutorial
 * ball's pause, hold and hit states. It also handles game-over requests and runs a timed survival
 * phase, while OnGUI draws the opening menu and the messages. gm and themeSystem are assigned only
 * in Main, so Main must run before Setup or Update.
 */
using UnityEngine;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class TutorialManager : MonoBehaviour
{
	public bool tiltTouchChosen = false;
	private GameObject textInstance;
	private GameObject tbInstance;
	private TutorialBall tbScript;
	private bool waitForHit = true;
	private bool waitForHold = true;

	private GameManager gm;
	private ThemeSystem themeSystem;
	public GameObject tutorialTheme;
	public GameObject classicTheme;

	public GameObject ball;
	public GameObject cannon;
	public GameObject textObject;
	public Texture2D tempButton;

	public MessageDisplay[] MenuMessages;
	public MessageDisplay[] failMessages;
	public MessageDisplay RecommendedControl;
	public MessageDisplay[] touchMessages;
	public MessageDisplay[] tiltMessages;
	public bool survival = false;
	private MessageDisplay[] messages;
	private bool wasSetup = false;
    public MessageDisplay currMessage;
	private bool cannonWasHit = false;
    public GUIStyle[] skin;
    public int skinIndex;

	public float survivalTimer = 0;

	private bool messagesOn;

	public void Start(){
		// With TutorialOn at 0 and messagesOn still false, Update returns at once, and OnGUI also
		// waits on wasSetup, so nothing runs before Setup.
		PlayerPrefs.SetInt("TutorialOn", 0);
		PlayerPrefs.SetFloat("TutorialScale",0.5f);
		wasSetup = false;
	}

	public void Setup(){
		messagesOn = true;
		PlayerPrefs.SetFloat("TutorialScale",0.5f);
		PlayerPrefs.SetInt("Tutorial", 0);
		PlayerPrefs.SetInt("HasFailed", 0);
		PlayerPrefs.SetInt("TutorialOn", 1);
		PlayerPrefs.SetInt("HideClock", 1);
		PlayerPrefs.SetInt("TutorialSelect", 1);
		// Remembers the theme in use, so exit and the end of survival can restore it.
		PlayerPrefs.SetString("PreviousTheme", PlayerPrefs.GetString("CurrentTheme"));
		PlayerPrefs.SetInt("BlockCannon", 2);
		survivalTimer = 0;

		themeSystem.SelectTheme(((ThemeScript)tutorialTheme.GetComponent("ThemeScript")).theme.Name);
		PlayerPrefs.SetInt("BlockSpawnChange", 0);

		// A forced tutorial returns to a fixed theme and sets TiltMode to 2; any nonzero TiltMode
		// makes DrawOpeningMenu pick touchMessages.
		if(PlayerPrefs.GetInt("ForceTutorial") == 1){
			PlayerPrefs.SetString("PreviousTheme", "etherVision");
			PlayerPrefs.SetInt("TiltMode", 2);
		}

		((ThemeScript)tutorialTheme.GetComponent("ThemeScript")).theme.LoadSpawner(gm);
		PlayerPrefs.SetInt("BlockSpawnChange", 1);

		PlayerPrefs.SetInt("Infinite", 1);
		gm.Play();

		// The text instance is reused when Setup runs again on restart.
		if(textInstance == null)
			textInstance = (GameObject) Instantiate(textObject, new Vector3(0,0,2000),Quaternion.identity);
		textInstance.transform.localScale = new Vector3(1,1,1) * GameManager.pixelRatio();
		// For example, a screen 800 pixels wide gives skinIndex 1.
		if (Screen.width < 500) skinIndex = 0;
		else if (Screen.width < 1000) skinIndex = 1;
		else skinIndex = 2;

		// Play starts on the recommended-control message with the menu set; DrawOpeningMenu later
		// swaps messages for the tilt or touch set.
		currMessage =  RecommendedControl;
		messages = MenuMessages;

         // Every set is skinned here, so the later swap in DrawOpeningMenu needs no further setup.
         for(var a=0;a<tiltMessages.Length;a++)
             tiltMessages[a].SetSkin(skin[skinIndex],textInstance,gm);
         
         for(var b=0;b<touchMessages.Length;b++)
             touchMessages[b].SetSkin(skin[skinIndex],textInstance,gm);
         
         for(var c=0;c<failMessages.Length;c++)
             failMessages[c].SetSkin(skin[skinIndex],textInstance,gm);
		
         for(var d=0; d<messages.Length; d++){
             messages[d].SetSkin(skin[skinIndex],textInstance,gm);
             messages[d].fadeIn();
         }

		// Clearing the toggle makes DrawOpeningMenu wait for a fresh tilt or touch choice.
		PlayerPrefs.SetInt("TutorialToggle",0);
		survival = false;
		wasSetup = true;
		tiltTouchChosen = false;
	}

	public void RegisterBall(GameObject _ball){
		tbInstance = _ball;
		tbScript = (TutorialBall) tbInstance.GetComponent("TutorialBall");
		// The ball starts paused, and Update's unpause branch begins the first step.
		tbScript.pause = true;
	}

	public void Update(){
		if(PlayerPrefs.GetInt("TutorialOn") == 0 && messagesOn == false)
			return;
		// messagesOn is rebuilt each frame from the loops below. It stays true while a message is
		// still fading out after TutorialOn drops to 0, so the fade can finish before Update
		// starts returning early.
		messagesOn = false;

        for(var a=0; a<messages.Length; a++){
            messages[a].Update();
            if(messages[a].IsShowing())
                messagesOn = true;
            if(PlayerPrefs.GetInt("TutorialOn") == 0)
                messages[a].fadeOut();
		}

        for(var b=0; b < MenuMessages.Length; b++){
			MenuMessages[b].Update();
            if(MenuMessages[b].IsShowing())
                messagesOn = true;
            if(PlayerPrefs.GetInt("TutorialOn")==0)
                MenuMessages[b].fadeOut();
		}

        for(var c=0; c < failMessages.Length; c++){
			failMessages[c].Update();
            if(failMessages[c].IsShowing())
                messagesOn = true;
            if(PlayerPrefs.GetInt("TutorialOn")==0)
                failMessages[c].fadeOut();
		}

		if(gm.IsGameOver()){
			// The failure count rises only on frames where the first fail message is not yet
			// showing. This needs at least one fail message.
			if(!failMessages[0].IsShowing())
				PlayerPrefs.SetInt("HasFailed", PlayerPrefs.GetInt("HasFailed") + 1);
			int i;
            for(i=0; i<failMessages.Length; i++){
				failMessages[i].fadeIn();
				failMessages[i].Update();
			}
			if(PlayerPrefs.GetInt("ContinueTutorial") == 1){
			
				PlayerPrefs.SetInt("ContinueTutorial", 0);

				if(survivalTimer > 0) survivalTimer = 0;

                var currentTut = PlayerPrefs.GetInt("Tutorial");
                // Tutorial holds one past the current index, because IterateMessages stores index
                // plus one. If message 4 failed, Tutorial is 5; it becomes 3, so the next step
                // shows message 3 again. Values below 2 clamp to 0.
                PlayerPrefs.SetInt("Tutorial", (currentTut < 2) ? 0 : currentTut - 2);
				
				currMessage.BlockCannon();
				gm.Reset();
				gm.Play();
			}
			if(PlayerPrefs.GetInt("ExitTutorial") == 1){
				PlayerPrefs.SetInt("ExitTutorial", 0);
				
				themeSystem.SelectTheme(PlayerPrefs.GetString("PreviousTheme"));
				
                for(var j=0; j<failMessages.Length; j++){
					failMessages[j].fadeOut();
					failMessages[j].Update();
				}
				gm.Reset();
				
				// Turning the tutorial off lets the fade-out loops above run until messagesOn
				// becomes false.
				PlayerPrefs.SetInt("TutorialOn",0);
			}
			// Both requests are cleared before Setup so neither fires again on the fresh run. The
			// round is reset first, as continue does, and the theme from before the tutorial stays
			// the one to return to, where Setup would save the tutorial itself.
			if(PlayerPrefs.GetInt("RestartTutorial") == 1){
				PlayerPrefs.SetInt("RestartTutorial", 0);
				PlayerPrefs.SetInt("ContinueTutorial", 0);
				string previousTheme = PlayerPrefs.GetString("PreviousTheme");
				gm.Reset();
				Setup();
				PlayerPrefs.SetString("PreviousTheme", previousTheme);
			}
		}else{
            for(var k=0; k<failMessages.Length; k++){
				failMessages[k].fadeOut();
				failMessages[k].Update();
			}

			if(PlayerPrefs.GetInt("TutorialOn") == 0){
				// When the tutorial is off, the tutorial ball is paused and deactivated.
				if(tbInstance != null && tbInstance.active){
					tbScript.pause = true;
					tbInstance.active = false;
				}
				return;
			}

		    // Auto messages advance by themselves once they stop showing.
		    if(currMessage.auto){
		        currMessage.BlockCannon();
		        if(!currMessage.IsShowing())
		            IterateMessages();
		    }

		    // The survival phase runs on survivalTimer. Under 25 seconds the message is kept faded
		    // out. At exactly 0, the first frame, the classic spawner loads. Between 30 and 31 the
		    // message shows for one second. From 35 on, the old theme returns and the tutorial
		    // ends.
		    if(currMessage.launchSurvival){
		        if(survivalTimer < 25)
		            currMessage.fadeOut();
		        //stop old functions
				if(survivalTimer == 0){
					PlayerPrefs.SetInt("BlockSpawnChange", 0);
					((ThemeScript)classicTheme.GetComponent("ThemeScript")).theme.LoadSpawner(gm);
					PlayerPrefs.SetInt("Infinite",1);

					PlayerPrefs.SetInt("BlockCannon",0);
					PlayerPrefs.SetInt("HideClock",0);
					// This scales the global physics gravity, which affects every rigidbody in the
					// scene.
					Physics.gravity = Physics.gravity * 0.25f;
					gm.Play();
				}
		        //display congrads about graphical background
		        if(survivalTimer > 30 && survivalTimer < 31){
		            if(!currMessage.IsShowing()){
						currMessage.DrawForSeconds(1);
						gm.TutorialFade();
						PlayerPrefs.SetInt("HideClock",1);
		            }
		        }
		        //return to main menu
		        if(survivalTimer >= 35){
					themeSystem.SelectTheme(PlayerPrefs.GetString("PreviousTheme"));
					PlayerPrefs.SetInt("TutorialOn",0);
					gm.Reset();
		        }
		        // The timer pauses during game over, so the phases measure time actually played.
		        if(!gm.IsGameOver())
		            survivalTimer += Time.deltaTime;
		    }

		    if(tbInstance == null)
		        return;

		    // lockout cannon until in game
		    if(!tiltTouchChosen)
		        PlayerPrefs.SetInt("BlockCannon",0);
		    else if(tbScript.pause && !currMessage.auto && survivalTimer == 0){
		        IterateMessages();
		        if(!currMessage.launchSurvival && !currMessage.auto)
		            tbScript.pause = false;
		        PlayerPrefs.SetInt("BlockCannon",1);
		        waitForHit = true;
				waitForHold = true;
		    }
		    else if(waitForHold && tbScript.Holding()){
				waitForHold = false;
		        currMessage.BlockCannon();
		    }
		    else if(tbScript.wasHit && waitForHit == true){
		        waitForHit = false;
		        IterateMessages();
		        currMessage.BlockCannon();
		    }
		}
	}

	public void IterateMessages(){
        currMessage.fadeOut();
        var message = PlayerPrefs.GetInt("Tutorial");
        // Past the last message the counter wraps to 0, but currMessage stays as it was.
        if(message < messages.Length){
            currMessage = messages[message];
            currMessage.fadeIn();
            PlayerPrefs.SetInt("Tutorial",message + 1);
        } else PlayerPrefs.SetInt("Tutorial",0);
	}


	public void OnGUI(){
		if(!wasSetup) return;
		if(PlayerPrefs.GetInt("TutorialOn") == 0 && messagesOn == false)
			return;

		if(!tiltTouchChosen)
			DrawOpeningMenu();

        for(var a=0; a<messages.Length; a++)
            if(messages[a].image!=null || messages[a].button.isButton || messages[a].edit)
                messages[a].Draw();

        for(var b=0; b<failMessages.Length; b++)
            if(failMessages[b].image!=null || failMessages[b].button.isButton || failMessages[b].edit)
                failMessages[b].Draw();
	}

	public void DrawOpeningMenu(){
		int i;

		// Once TutorialToggle is 1, the menu fades out and messages becomes the tilt set when
		// TiltMode is 0, or the touch set otherwise. Setting tiltTouchChosen stops OnGUI calling
		// this again.
		if(PlayerPrefs.GetInt("TutorialToggle") == 1){
			for(i=0;i<messages.Length;i++){
				messages[i].fadeOut();
			}
			messages = (PlayerPrefs.GetInt("TiltMode")==0) ? tiltMessages : touchMessages;
			PlayerPrefs.SetInt("TutorialSelect",0);
			currMessage.BlockCannon();
			tiltTouchChosen = true;
			PlayerPrefs.SetInt("ForceTutorial",0);
		}
	}

    public bool DrawButton(Texture2D image, float x, float y, float width, float height, float scale, bool bottom, bool right){
        // ratio is half the width over 480, capped at 1. At 960x640 with x=0 and width=100, ratio
        // is 1 and x becomes 430, so the button is centred. Coordinates are offsets from the
        // screen centre; bottom and right mirror them.
        var ratio = Screen.width/480.0f * 0.5f;
        if(ratio > 1) ratio = 1;
        width *= ratio;
        height *= ratio;
        x = x * ratio - width/2 + Screen.width/2;
        y = y * ratio - height/2 + Screen.height/2;
        if(bottom) y = Screen.height/2 - (height/2 + y);
        if(right) x = Screen.width/2 - (width/2 + x);

        return (GUI.Button(new Rect(x, y, width, height), (Texture) null, skin[skinIndex]));
    }

	public void Main(){
		// Both components are taken from this GameObject.
		gm = (GameManager) GetComponent("GameManager");
		themeSystem = (ThemeSystem) GetComponent("ThemeSystem");
	}
}
