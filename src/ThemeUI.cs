/*
 * Runs a horizontally scrolling carousel of theme slides with Unity's immediate-mode GUI, where
 * the player browses themes, unlocks them with points and launches them. FixedUpdate turns touch
 * drags, NextSlide/PrevSlide buttons and secondary-touch joypad input into changes of xOffset,
 * through a velocity xVel that eases toward a pending push (gravityWeight) or back onto the
 * nearest slide. OnGUI splits xOffset into a slide index and a remainder, picks the centred slide,
 * and draws the slides, overlays and messages. Update fades the menu and the frost backdrop and
 * advances every MessageDisplay. Main fetches sibling components, and Setup must run before OnGUI
 * draws anything.
 */
using UnityEngine;
using System.Collections.Generic;

using PreviewLabs;

using System.Runtime.CompilerServices;
using System;
using System.Text;



[System.Serializable]
public class ThemeUI : MonoBehaviour {

	/// <summary>
	/// The width of slides[0].image is the spacing unit for the whole carousel, and Setup and OnGUI
	/// index slides[0], so the array must be non-empty.
	/// </summary>
	public ThemeSlide[]	slides;		//list of UI texture menu
	
	public Texture2D	frostTexture;
	public Texture2D 	unlockButton;
	public Texture2D	points;
	public Texture2D	levelOverlay;
	
	//tuning vars
	public Color	frostColor;
	
	/// <summary>
	/// OnGUI recomputes this each frame from xOffset, and Setup reads its inspector value once to
	/// place xOffset on that slide.
	/// </summary>
	public int slideOffset;		//index offset of the current slide
	/// <summary>
	/// With the default of 3, slideNumber / 2 is 1 under integer division, so loop indices 0, 1 and
	/// 2 are drawn at -1, 0 and +1 slide widths from the centre.
	/// </summary>
	public int slideNumber = 3;		//number of slides that can be drawn
	/// <summary>
	/// This is the scroll position in slide-image pixels, and a leftward drag (positive dx)
	/// increases it. It is never wrapped, because OnGUI wraps the slide index modulo slides.Length
	/// instead.
	/// </summary>
	public float xOffset;
	
	public MessageDisplay			fullVersionMessage;
	
	public GameObject				textObject;
	public GameObject				rightTextObject;
	
	/// <summary>
	/// An x of -999 marks that no touch is in progress, so the first touch frame seeds this
	/// position instead of producing a jump.
	/// </summary>
	private Vector2					lastTouch;
	private ThemeSlide				selectedSlide;
	private int						selectedSlideIndex;
	/// <summary>
	/// This is the target of an animated move, and snapping continues while gravityWeight is
	/// non-zero until OnGUI selects this slide.
	/// </summary>
	private ThemeSlide				nextSelectedSlide;
	
	//states
	public bool						menuOn = true;
	/// <summary>
	/// This is the whole menu's fade from 0 to 1. OnGUI stops drawing once the menu is off and this
	/// reaches 0, and slide presses are accepted only at exactly 1.
	/// </summary>
	private float					menuAlpha;
	/// <summary>
	/// This scales the backdrop alpha, rising to 1 while the selected theme is unlocked and falling
	/// to 0 while it is locked.
	/// </summary>
	private float					frostAlpha = 1;
	
	/// <summary>
	/// While this is above 0, the selected unlocked slide redraws its lock overlay at fadeLock *
	/// menuAlpha.
	/// </summary>
	public float					fadeLock;
	
	public MessageDisplay[] 		costMessages;
	
	public	MessageDisplay				scoreMessage;
	public	MessageDisplay[]			difficultyMessages;
	
	public			GUIStyle[] skin;
	public			GUIStyle[] skinCenter;
	/// <summary>
	/// Setup sets this from screen width (below 500 gives 0, below 1000 gives 1, otherwise 2), and
	/// DrawButton uses it to pick the style from skin.
	/// </summary>
	private			int	skinIndex;
	
	public float drawOffset;
	public float xVel;
	/// <summary>
	/// This is a signed push toward nextSelectedSlide, where 0 means idle. It is a quarter slide
	/// width for button, swipe and joypad moves, or 0.15 of the slide's draw offset for taps, and
	/// button and joypad moves start only while it is 0.
	/// </summary>
	public float gravityWeight;
	public float ScreenDragSegment = 10;
	/// <summary>
	/// This extra factor on drawn sizes and vertical positions is changed only by Setup, and only
	/// for aspect ratios above 1.5.
	/// </summary>
	public float yModifier = 1;
	
	
	private float JOYPAD_RADIUS;
	
	/// <summary>
	/// JOYPAD_RADIUS is the pixel width of each side's joypad zone on the secondary touch surface.
	/// </summary>
	public ThemeUI() {
		JOYPAD_RADIUS = 320;
	}
	
	
	
	//dependencies
	private ThemeSystem 		themeSystem;
	private bool				ready;
	private LevelSelectScreen	levelSystem;
	private MainMenu 			mainMenu;
	private GameManager			gm;
	
	private float xDraw;
	private float yDraw;
	private float width;
	private float height;
	/// <summary>
	/// This equals Screen.width / 960 capped at 1, and every DrawLabel and DrawButton call
	/// recomputes it.
	/// </summary>
	private float pixelRatio;
	
	public float ChangeSpeed = 0.2f;
	
	
	#region VIRTUAL
	
	public virtual float GetAlpha() {
		return menuAlpha;
	}
	
	/// <summary>
	/// Replacing the slides reruns Setup, which resets the scroll position and messages and sets
	/// ready.
	/// </summary>
	public virtual void SetSlides(ThemeSlide[] _slides) {
		slides = _slides;
		Setup();
	}
	
	/// <summary>
	/// OnGUI uses only fixed rectangles, so the layout pass is disabled, and ready stays false
	/// until Setup runs.
	/// </summary>
	public virtual void Awake() {
		useGUILayout = false;	
		ready = false;
	}
	
	public virtual void Setup() {
		lastTouch	= new Vector2(-999, -999);
		// This centres slide slideOffset; for example, slideOffset 2 with 512-pixel slides gives
		// xOffset 1024.
		xOffset		= (slideOffset * slides[0].image.width);
		menuOn 		= PreviewLabs.PlayerPrefs.GetInt("ThemeMenu") == 1;
		
		if(Screen.width < 500) 			skinIndex = 0;
		else if(Screen.width < 1000) 	skinIndex = 1;
		else 							skinIndex = 2;
		
		var aspect	= Screen.width * 1f / (Screen.height * 1f);
		// For example, 1136x640 has aspect 1.775 and a screen ratio of 1136/480*0.5 ≈ 1.183, so
		// yModifier = 640 / (320 * 1.183) / 2 ≈ 0.845.
		if(aspect > 1.5f) yModifier = Screen.height / (320f * (Screen.width / 480f * 0.5f)) / 2f;
		
		// The full-version and difficulty messages get textObject, and the score and cost messages
		// get rightTextObject.
		fullVersionMessage.SetSkin(null, textObject, null);
		fullVersionMessage.fadeIn();
		
		scoreMessage.SetSkin(null, rightTextObject, null);
		scoreMessage.fadeIn();
		
		for(int i = 0; i < costMessages.Length; i++) {
			costMessages[i].SetSkin(null, rightTextObject, null);
			costMessages[i].fadeIn();
		}
		for(int i = 0; i < difficultyMessages.Length; i++) {
			difficultyMessages[i].SetSkin(null, textObject, null);
			difficultyMessages[i].fadeIn();
		}
		
		// Setting ready last means OnGUI never draws before the messages and offsets are prepared.
		ready = true;
	}
	
	public virtual void ToggleThemeMenu() {
		// This flips the stored flag between 0 and 1 and reads it back so menuOn matches storage.
		// Clearing selectedSlide makes OnGUI reselect the centred slide and reapply its theme when
		// the menu is shown again.
		PreviewLabs.PlayerPrefs.SetInt("ThemeMenu",(PreviewLabs.PlayerPrefs.GetInt("ThemeMenu")) == 0 ? 1 : 0);
		menuOn				= PreviewLabs.PlayerPrefs.GetInt("ThemeMenu") == 1;
		selectedSlide		= null;
		
		//fade out messages
		if(!menuOn) {
			scoreMessage.fadeOut();
			fullVersionMessage.fadeOut();
			for(int i = 0; i < difficultyMessages.Length; i++) difficultyMessages[i].fadeOut();
			for(int i = 0; i < costMessages.Length; i++)	costMessages[i].fadeOut();
		} 
	}
	
	//forcing frame so no frame rate variances which causes the display to be slower on slower frame rates
	public virtual void FixedUpdate() {
		// The target wraps, so with 4 slides index 3 moves to 0. PrevSlide adds slides.Length
		// before the modulo, so index 0 moves to 3.
		if(Input.GetButtonDown("NextSlide") && gravityWeight == 0) {
			nextSelectedSlide		= slides[(selectedSlideIndex + 1) % slides.Length];
			gravityWeight			= slides[0].image.width * 0.25f;
		} 
		if(Input.GetButtonDown("PrevSlide") && gravityWeight == 0) {
			nextSelectedSlide		= slides[(selectedSlideIndex + slides.Length - 1) % slides.Length];
			gravityWeight			= -slides[0].image.width * 0.25f;
		} 
		
		Vector2 pos;
		// Direct dragging works only while the shop is closed and the menu is at least partly
		// visible.
		if(Input.touchCount > 0 && PreviewLabs.PlayerPrefs.GetInt("ShopMenu") == 0 
		&& menuAlpha != 0) {
			pos = Input.touches[0].position;
			if(lastTouch.x == -999) {
				lastTouch = pos;
				xVel = 0;
			}
			var dx	= lastTouch.x - pos.x;
			// Velocity moves 30% toward each frame's drag, so the finger's momentum carries into
			// coasting after release.
			xVel = Mathf.Lerp(xVel, dx, 0.3f);
			lastTouch = pos;
			
			// A drag faster than 5% of screen width per step also queues a move to the
			// neighbouring slide, and unlike the buttons it does not wait for gravityWeight to be
			// 0.
			if(dx > Screen.width * 0.05f) {
				nextSelectedSlide		= slides[(selectedSlideIndex + 1) % slides.Length];
				gravityWeight			= slides[0].image.width * 0.25f;
				} else 
			if(dx < -(Screen.width * 0.05f)) {
				nextSelectedSlide		= slides[(selectedSlideIndex + slides.Length - 1) % slides.Length];
				gravityWeight			= -slides[0].image.width * 0.25f;
			}
			xOffset += dx;
		} else 
		{
			// Resetting the sentinel makes the next touch start fresh.
			if(lastTouch.x != -999) lastTouch.x = -999;
			//touch released
			xVel			= Mathf.Lerp(xVel, 0, 0.4f);
			
			// Zeroing xVel below 1 pixel lets the checks for near-zero velocity in OnGUI pass.
			if(Mathf.Abs(xVel)		< 1) xVel		= 0;
			
			//snap to point
			if(gravityWeight != 0) {
				// A pending move is dropped once drawOffset from the last OnGUI passes two slide
				// widths or once OnGUI has selected the target.
				if(drawOffset > 2 * slides[0].image.width) {
					nextSelectedSlide		= null;
					gravityWeight			= 0;
				}
				if(selectedSlide == nextSelectedSlide) {
					nextSelectedSlide		= null;
					gravityWeight			= 0;
				}
				// xVel eases 10% per step toward the push, so a push of 128 on 512-pixel slides
				// settles near 128 pixels per step.
				xVel						= Mathf.Lerp(xVel, gravityWeight, 0.1f);
			} else if(drawOffset != 0 && xVel < Screen.width * 0.25f) {
				// With no move pending, velocity is pulled toward -drawOffset so the nearest slide
				// recentres. Below 1 pixel the remainder is removed from xOffset directly.
				xVel						= Mathf.Lerp(xVel, -drawOffset, 0.1f);
				if(Mathf.Abs(drawOffset) < 1)		xOffset			-= drawOffset;
			}
			
			xOffset						+= xVel;
		}
		
		//controller support
		if(AndroidInput.secondaryTouchEnabled && AndroidInput.touchCountSecondary > 0) {
			// A touch in the left or right 320-pixel zone is shifted so that zone's centre becomes
			// 0, and y is shifted down by half the radius.
			var n	= AndroidInput.touchCountSecondary;
			for(var i = 0; i < n; i++) {
				pos		= AndroidInput.GetSecondaryTouch(i).position;
				
				//center x position
				if(pos.x < JOYPAD_RADIUS) 										pos.x = pos.x - JOYPAD_RADIUS * 0.5f;
				else if(pos.x > (AndroidInput.secondaryTouchWidth - JOYPAD_RADIUS))	pos.x = pos.x - (AndroidInput.secondaryTouchWidth - JOYPAD_RADIUS * 0.5f);	
				//center y position
				pos.y		= pos.y - JOYPAD_RADIUS * 0.5f;
				// Only touches within 160 pixels of a zone centre count. Beyond ±80 they step to
				// the previous or next slide, so x = -100 moves back one slide.
				if(Mathf.Abs(pos.x) < JOYPAD_RADIUS * 0.5f) {
					if(pos.x < JOYPAD_RADIUS * -0.25f && gravityWeight == 0) {
						nextSelectedSlide		= slides[(selectedSlideIndex + slides.Length - 1) % slides.Length];
						gravityWeight			= -slides[0].image.width * 0.25f;
					} else if(pos.x > JOYPAD_RADIUS * 0.25f && gravityWeight == 0) {
						nextSelectedSlide		= slides[(selectedSlideIndex + 1) % slides.Length];
						gravityWeight			= slides[0].image.width * 0.25f;
					}
				}
			}
		}
	}
	
	
	//draws the actual GUI
	public virtual void OnGUI() {
		if(!ready) return;
		// Nothing is drawn before Setup, or once the menu is off and fully faded.
		if(!menuOn && menuAlpha == 0) return;
	
		// For example, xOffset 1300 with 512-pixel slides gives slideOffset round(2.54) = 3 and
		// drawOffset 1300 - 1536 = -236.
		slideOffset		= Mathf.RoundToInt(xOffset / slides[0].image.width);
		drawOffset		= xOffset - (slideOffset * (slides[0].image.width));
		
		GUI.color	= frostColor;
		
		Color guiColor	= GUI.color;
		// The backdrop combines the menu and frost fades, and the slides below use menuAlpha
		// alone.
		guiColor.a		= menuAlpha * frostAlpha;
		GUI.color		= guiColor;
		DrawFullScreen(frostTexture);
		
		guiColor		= GUI.color;
		guiColor.a		= menuAlpha;
		GUI.color		= guiColor;
		
		// theme is true for a slide that is locked or is a full-version slide in trial. alpha
		// keeps its last computed value across iterations.
		var theme		= false;
		float alpha		= 0;
		for(var i = 0; i < slideNumber; i++) {
			
			// C# % keeps the dividend's sign, so -1 % 4 = -1 and the loop below is needed to bring
			// it to 3.
			var index	= (i + slideOffset);
			index		%= slides.Length;
			while(index < 0) index += slides.Length;
			
			//calculate offset to draw
			var xDrawOffset		= ((i - slideNumber / 2) * slides[0].image.width) * 1f;
			xDrawOffset		-= drawOffset;
			//calculate scale
			var scale		= 1f;
			
			if(xDrawOffset == 0) scale = 1;
			else {
				// Scale falls linearly with distance from the centre, so 512 pixels away gives
				// 0.75 and 2048 pixels away gives 0.
				scale		= 1 - Mathf.Abs(xDrawOffset) / 2048;
			}
			
			//check to stop
			if(scale > 0.95f && selectedSlide != slides[index]) {
				if(Mathf.Abs(xVel) < 20 || gravityWeight != 0) {
					selectedSlide		= slides[index];
					selectedSlideIndex	= index;
					if(selectedSlide.themeName != PreviewLabs.PlayerPrefs.GetString("CurrentTheme")) themeSystem.SelectTheme(selectedSlide.themeIndex);
				}
			}
			
			//check to unlock and lock stuff
			var lv			= PreviewLabs.PlayerPrefs.GetInt("ThemeUnlocked" + slides[index].themeName);
			if(lv == 0 || slides[index].themeFull && PreviewLabs.PlayerPrefs.GetInt("TrialVersion") == 1) {
				if(theme == false)			theme = true;
			} else if(theme == true)	theme = false;
			
			//critical actual drawing
			DrawLabel(slides[index].image, xDrawOffset, 0, scale);
			
			//full version worlds in trial
			if(slides[index].themeFull && PreviewLabs.PlayerPrefs.GetInt("TrialVersion") == 1) {
				DrawLabel(levelOverlay, xDrawOffset, 0, scale);
				DrawLabel(unlockButton, xDrawOffset, -30 * scale, scale);
				
				// alpha updates only within a third of the screen width of the centre; otherwise
				// it keeps a value from an earlier slide this frame.
				if(Mathf.Abs(xDrawOffset) < Screen.width / 3)
					alpha				= (1 - Mathf.Abs(xDrawOffset) / (Screen.width / 4)) * menuAlpha;
				guiColor			= GUI.color;
				guiColor.a			= alpha;
				GUI.color			= guiColor;
				fullVersionMessage.fadeIn();
				fullVersionMessage.Draw();
			//locked worlds
			} else if(theme) {
				// Near the centre, a locked slide hides the score and difficulty messages and
				// shows the cost messages. Their fade reaches 0 at a fifth of the screen width
				// from the centre.
				fullVersionMessage.fadeOut();
				DrawLabel(levelOverlay, xDrawOffset, 0, scale);
				DrawLabel(unlockButton, xDrawOffset, -30 * scale, scale);
				if(Mathf.Abs(xDrawOffset) < Screen.width / 3) {
					scoreMessage.fadeOut();
					scoreMessage.fadeAlpha = scoreMessage.maxAlpha = 0;
					
					alpha				= (1 - Mathf.Abs(xDrawOffset) / (Screen.width / 5)) * menuAlpha;
					for(var j = 0; j < costMessages.Length; j++) {
						costMessages[j].fadeIn();
						costMessages[j].SetColor(mainMenu.GetColor());
						costMessages[j].maxAlpha = costMessages[j].fadeAlpha = alpha;
						costMessages[j].Draw();
					}
					for(var j = 0; j < difficultyMessages.Length; j++) {
						difficultyMessages[j].fadeAlpha = difficultyMessages[j].maxAlpha = 0;
						difficultyMessages[j].fadeOut();				
					}
				}
				
				// Only the first cost message gets the slide's cost as its text.
				if(Mathf.Abs(xDrawOffset) < Screen.width / 3) 
					 costMessages[0].text	= slides[index].cost.ToString();
				GUI.color			= new Color(1, 1, 1, menuAlpha);
				// Pressing an off-centre locked slide moves it to the centre. Pressing the
				// selected one, if points cover its cost, deducts the cost, stores the unlock and
				// flags, and logs analytics events. Presses need xVel below 1.
				if(DrawButton(unlockButton, xDrawOffset, -30 * scale, scale)) {
					if(Mathf.Abs(xVel) < 1) {
						if(selectedSlide != slides[index]) {
							nextSelectedSlide		= slides[index];
							gravityWeight			= xDrawOffset * 0.15f;
						} else {
						 if(PreviewLabs.PlayerPrefs.GetInt("Points")	>= selectedSlide.cost) {
							//Flurry
							var temparray		= new Dictionary<string, string>();
							temparray.Add("Theme", selectedSlide.themeName);
							temparray.Add("Points", PreviewLabs.PlayerPrefs.GetInt("Points").ToString());
							FlurryBinding.logEventWithParameters("Unlocked theme", temparray, false);
							PreviewLabs.PlayerPrefs.SetInt("Points", PreviewLabs.PlayerPrefs.GetInt("Points") - selectedSlide.cost);
							PreviewLabs.PlayerPrefs.SetInt("ThemeUnlocked" + selectedSlide.themeName, 1);
							PreviewLabs.PlayerPrefs.SetInt("AThemeUnlocked", 1);
							if(PreviewLabs.PlayerPrefs.GetInt("PirateCheck") == 0) 		PreviewLabs.PlayerPrefs.SetInt("PirateCheck", 1);
							
							var unlockExperimentsSplash			= true;
							// Checks every slide for the all-unlocked event.
							for(var j = 0; j < slides.Length; j++) {
								if(PreviewLabs.PlayerPrefs.GetInt("ThemeUnlocked" + slides[j].themeName) == 0) {
									unlockExperimentsSplash		= false;
									break;	
								}
							}
						
							//Flurry
							if(unlockExperimentsSplash) FlurryBinding.logEvent("All Themes Unlocked", false);
							} 
						}
					}
				}
			} else if(selectedSlide == slides[index] && fadeLock > 0) {
				// An unlocked selected slide keeps a fading lock overlay while fadeLock counts
				// down.
				GUI.color			= new Color(1, 1, 1, fadeLock * menuAlpha);
				DrawLabel(levelOverlay, xDrawOffset, 0, scale);
				DrawLabel(unlockButton, xDrawOffset, -30 * scale, scale);
				GUI.color			= new Color(1, 1, 1, menuAlpha);
			}
			
			if(!theme) {
				// The key joins the player alias (or a fixed prefix when not signed in), the
				// leaderboard and the difficulty. The value is in seconds, so 135 shows "BEST: 2
				// min, 15 sec".
				var time		= PreviewLabs.PlayerPrefs.GetInt((!GameCenterBinding.isPlayerAuthenticated() ? "System": GameCenterBinding.playerAlias()) + "HighTime" + slides[index].themeLeaderboard + PreviewLabs.PlayerPrefs.GetInt("DifficultyMode"));
				
				scoreMessage.fadeIn();
				if(Mathf.Abs(xDrawOffset) < Screen.width / 3) {
					scoreMessage.text		= "BEST: " + (time / 60) + " min, " + (time % 60) + " sec";
					scoreMessage.SetColor(mainMenu.GetColor());
					scoreMessage.fadeAlpha = scoreMessage.maxAlpha = (1 - Mathf.Abs(xDrawOffset) / (Screen.width / 5)) * menuAlpha;
					
					scoreMessage.Draw();
					for(var j = 0; j < difficultyMessages.Length; j++) {
						difficultyMessages[j].fadeIn();
						difficultyMessages[j].SetColor(mainMenu.GetColor());
						// Messages flagged specific only have their fade capped at the score
						// message's fade, while the others match it exactly.
						if(difficultyMessages[j].specific.specific) {
							difficultyMessages[j].maxAlpha = scoreMessage.maxAlpha;
							if(difficultyMessages[j].fadeAlpha > difficultyMessages[j].maxAlpha) difficultyMessages[j].fadeAlpha = difficultyMessages[j].maxAlpha;
						} else difficultyMessages[j].fadeAlpha = difficultyMessages[j].maxAlpha = scoreMessage.maxAlpha;
						difficultyMessages[j].Draw();
					}
					
					
					for(var j = 0; j < costMessages.Length; j++) {
						costMessages[j].fadeOut();
						costMessages[j].fadeAlpha	= costMessages[j].maxAlpha = 0;
					}
				}
				
				//for showing leaderboards
				if(PreviewLabs.PlayerPrefs.GetInt("ScorePressed") == 1) {
					PreviewLabs.PlayerPrefs.SetInt("ScorePressed", 0);
					if(GameCenterBinding.isPlayerAuthenticated())
						GameCenterBinding.showLeaderboardWithTimeScopeAndCategory(GameCenterLeaderboardTimeScope.AllTime,  slides[index].themeLeaderboard);
				}
				
				GUI.color	= new Color(1, 1, 1, menuAlpha);
			}
			
			DrawLabel(slides[index].themeLabel, xDrawOffset, 140 * scale, scale * 0.63f);
			
			//place button check here
			if((Input.GetButtonDown("Pause") && index == selectedSlideIndex) 
			|| DrawButton(slides[0].image, xDrawOffset, 0, scale)) {
				// Presses are ignored while the shop is open, during fades, during moves, or while
				// scrolling faster than 10 scaled pixels.
				if(PreviewLabs.PlayerPrefs.GetInt("ShopMenu") == 0 && menuAlpha == 1 
				&& gravityWeight == 0 && Mathf.Abs(xVel) < 10 * GameManager.pixelRatio()) {
					if(selectedSlide != slides[index]) {
						nextSelectedSlide		= slides[index];
						gravityWeight			= xDrawOffset * 0.15f;
						// Breaking skips drawing the later slides for this frame.
						break;
					} else {
						// A locked selected slide does not launch, and returning also skips the
						// remaining slides this frame.
						if(theme)			return;
						
						//start main levels
						if(PreviewLabs.PlayerPrefs.GetInt("Level") == 0) {
							themeSystem.SelectTheme(selectedSlide.themeIndex);
							gm.Play();
						} else {
							levelSystem.ChangeWorld(selectedSlide.themeIndex);
						}
						
						ToggleThemeMenu();
					}
				}
			}
			
		}
	}
	
	//draws a scaled image relative to the screen center
	public virtual void DrawLabel(Texture2D image, float x, float y, float scale, bool bottom = false, bool right = false) {
		//calculate height and width of image
		if(image == null) return;
		// Positions are slide pixels relative to the screen centre. For example, 1024x768 gives
		// pixelRatio 1, so a 512-wide image at x 0 is drawn from 256.
		pixelRatio	= (Screen.width / 480f * 0.5f);
		if(pixelRatio > 1) pixelRatio = 1;
		width		= image.width * scale * pixelRatio * yModifier;
		height		= image.height * scale * pixelRatio * yModifier;
		
		xDraw		= x * pixelRatio - width / 2 + Screen.width / 2;
		yDraw		= y * pixelRatio * yModifier - height / 2 + Screen.height / 2;
		
		if(bottom) yDraw		= Screen.height / 2 - (height / 2 + yDraw);
		if(right) xDraw			= Screen.width / 2 - (width / 2 + xDraw);
		
		
		GUI.DrawTexture(new Rect(xDraw, yDraw, width, height), image);
	}
	
	//clears messages
	public virtual void ClearMessages() {
		// ClearMessages zeroes every fade, starts fading out, then updates once so all messages
		// take the hidden state at once. Update calls it when the menu fade reaches 0.
		fullVersionMessage.fadeAlpha = 0;
		scoreMessage.fadeAlpha = 0;
		for(var i = 0; i < costMessages.Length; i++)	costMessages[i].fadeAlpha = 0;
		for(var i = 0; i < difficultyMessages.Length; i++)	difficultyMessages[i].fadeAlpha = 0;
		fullVersionMessage.fadeOut();
		scoreMessage.fadeOut();
		for(var i = 0; i < costMessages.Length; i++)	costMessages[i].fadeOut();
		for(var i = 0; i < difficultyMessages.Length; i++)	difficultyMessages[i].fadeOut();
		fullVersionMessage.Update();
		scoreMessage.Update();
		for(var i = 0; i < costMessages.Length; i++)	costMessages[i].Update();
		for(var i = 0; i < difficultyMessages.Length; i++)	difficultyMessages[i].Update();
	}
	
	/// <summary>
	/// DrawButton uses the same geometry as DrawLabel but returns the click state of an untextured
	/// button drawn with the selected style.
	/// </summary>
	public virtual bool DrawButton(Texture2D image, float x, float y, float scale, bool bottom = false, bool right = false) {
		//calculate height and width of image
		if(image == null) return false;
		pixelRatio	= (Screen.width / 480f * 0.5f);
		if(pixelRatio > 1) pixelRatio = 1;
		width		= image.width * scale * pixelRatio * yModifier;
		height		= image.height * scale * pixelRatio * yModifier;
		
		xDraw		= x * pixelRatio - width / 2 + Screen.width / 2;
		yDraw		= y * pixelRatio * yModifier - height / 2 + Screen.height / 2;
		
		if(bottom) yDraw		= Screen.height / 2 - (height / 2 + yDraw);
		if(right) xDraw			= Screen.width / 2 - (width / 2 + xDraw);
		return GUI.Button(new Rect(xDraw, yDraw, width, height), (Texture)null, skin[skinIndex]);
	}
	
	public virtual void DrawFullScreen(Texture2D image) {
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.width), image);
	}
	
	
	public virtual void Update() {
		////these 2 special messages are placed here to prevent alpha mixups
		fullVersionMessage.Update();
		scoreMessage.Update();
		for(var i = 0; i < costMessages.Length; i++)	costMessages[i].Update();
		for(var i = 0; i < difficultyMessages.Length; i++)	difficultyMessages[i].Update();
		
		//animation on off
		if(menuOn) {
			if(menuAlpha < 1) {
				// With the default ChangeSpeed of 0.2, a full fade takes 0.2 seconds.
				menuAlpha += Time.deltaTime / ChangeSpeed;
				if(menuAlpha > 1) menuAlpha = 1;
			}
		} else {
			fullVersionMessage.fadeOut();
			scoreMessage.fadeOut();
			for(var i = 0; i < costMessages.Length; i++)	costMessages[i].fadeOut();
			for(var i = 0; i < difficultyMessages.Length; i++)	difficultyMessages[i].fadeOut();
			
			if(menuAlpha > 0) {
				menuAlpha -= Time.deltaTime / ChangeSpeed;
				if(menuAlpha <= 0) {
					menuAlpha = 0;
					ClearMessages();
				}
			}
		}
		
		//animation frost
		if(PreviewLabs.PlayerPrefs.GetInt("ThemeUnlocked" + slides[selectedSlideIndex].themeName) == 1) {
			if(frostAlpha < 1) {
				frostAlpha += Time.deltaTime / ChangeSpeed;
				if(frostAlpha > 1) frostAlpha = 1;
			}
		} else {
			if(frostAlpha > 0) {
				frostAlpha -= Time.deltaTime / ChangeSpeed;
				if(frostAlpha < 0) frostAlpha = 0;
			}
		}
		
		// At 1.42 per second, a fadeLock of 1 lasts about 0.7 seconds.
		if(fadeLock > 0) 		fadeLock -= Time.deltaTime * 1.42f;
		
		
	}
	
	public virtual void Main() {
		// Components are looked up by type name on the same GameObject, and a missing one becomes
		// null through as.
		themeSystem		= GetComponent("ThemeSystem") as ThemeSystem;
		levelSystem		= GetComponent("LevelSelectScreen") as LevelSelectScreen;
		mainMenu		= GetComponent("MainMenu") as MainMenu;
		gm				= GetComponent("GameManager") as GameManager;
	}
	#endregion
}
