/*
 * Shows a message as GUI drawing, a 3D text mesh or a textured plane, and fades all of them
 * together. SetSkin must run first: it keeps the style and manager, anchors position to screen
 * edges, clones the text and plane objects at alpha 0 and runs one Update. fadeIn, fadeOut and
 * DrawForSeconds only set show and timer. Each frame, Update moves fadeAlpha toward maxAlpha or 0,
 * applies any preference cap and copies the alpha to the 3D objects. Draw calls GUI functions, so
 * it must run in a GUI pass; it draws the 2D form with that alpha and handles an optional button
 * or slider that writes preferences.
 */
using UnityEngine;

[System.Serializable]
public partial class MessageDisplay {
	
	/// <summary>
	/// Seconds left before a timed message fades out. It counts down only while show is set and it
	/// is above 0, so a timer of 0 keeps the message up until fadeOut.
	/// </summary>
	private float timer;
	
	/// <summary>
	/// Target of the fade: true drives fadeAlpha up toward maxAlpha, false drives it down to 0.
	/// </summary>
	private bool show;
	
	/// <summary>
	/// While set, Draw moves the text mesh and plane to position on every GUI pass and re-applies
	/// text and scale, without the restrict zoom.
	/// </summary>
	public bool edit;
	
	/// <summary>
	/// Keeps the message up when its timer runs out.
	/// </summary>
	public bool persistent;
	
	public bool capNative;
	
	/// <summary>
	/// Shrinks the layout on short screens through the maxZoom factor. restrictAll also applies
	/// that factor to x coordinates and button widths, not only to y.
	/// </summary>
	public bool restrict;
	
	public Texture2D image;
	private GameObject textObject;
	private TextMesh textMesh;
	
	public string text;
	
	/// <summary>
	/// Offset of the centre from screen middle, in pixel-ratio units. SetSkin shifts it by a full
	/// screen size for each edge flag.
	/// </summary>
	public Vector2 position;
	
	public float duration;
	
	public float textScale = 5f;
	
	private GameManager gm;
	
	private GUIStyle skin;
	
	public MessageDisplay.ButtonDisplay button;
	
	public MessageDisplay.CheckPreference checkPreference;
	
	public MessageDisplay.SpecificImage specific;
	
	public MessageDisplay.image3D planeImage;
	
	public float zOffset = 20f;
	
	/// <summary>
	/// Alpha change per second: with inSpeed 1 and maxAlpha 1, a message fades in from 0 in one
	/// second.
	/// </summary>
	public float inSpeed = 1f;
	
	public float outSpeed = 1f;
	
	public bool right;
	
	public bool left;
	
	public bool top;
	
	public bool bottom;
	
	private bool wasDisabled = false;
	
	/// <summary>
	/// Current opacity, shared by the GUI drawing, the text mesh and the plane.
	/// </summary>
	public float fadeAlpha;
	
	public float maxAlpha = 1f;
	
	public int blockCannon = 0;
	
	public bool launchSurvival = false;
	
	/// <summary>
	/// Written to the TutorialScale preference each time the message fades in.
	/// </summary>
	public float tutorialScale = 0.5f;
	
	public bool auto = false;
	
	public bool restrictAll = false;
	
	/// <summary>
	/// Tint for GUI drawing; Draw replaces its alpha with fadeAlpha.
	/// </summary>
	private Color color = Color.black;
	
	/// <summary>
	/// Prefab for the text mesh, handed in by SetSkin and cloned by CreateTextObject.
	/// </summary>
	private GameObject textInstance;
	
	public virtual void  BlockCannon ()
    {
    	PreviewLabs.PlayerPrefs.SetInt("BlockCannon", blockCannon);
	}
	
	public MessageDisplay ()
    {
	}
	
	/// <summary>
	/// Also true while fading out, until fadeAlpha reaches 0.
	/// </summary>
	public virtual bool  IsShowing ()
    {
		return show || fadeAlpha > 0;
	}
	
	public virtual void  CreateTextObject ()
    {
		// maxZoom can only shrink. With restrict it is the screen-height ratio capped at 1, so a
		// height of 640 at ratio 1 gives 4, which becomes 1.
		float maxZoom = 1f;
		if(restrict) maxZoom = Screen.height / (320 * GameManager.pixelRatio()) * 2;
		if(maxZoom > 1f) maxZoom = 1f;
		
		// An existing text object is reused. Only the first call clones it, at position converted
		// to world units, with x shrunk by maxZoom only under restrictAll.
		if(textObject == null)
		textObject = (GameObject) Object.Instantiate(textInstance, new Vector3((restrictAll)?maxZoom * position.x * GameManager.pixelRatio() : 1 * position.x * GameManager.pixelRatio(), maxZoom * position.y * GameManager.pixelRatio(), zOffset), Quaternion.identity);
		
		textObject.transform.localScale = new Vector3(1, 1, 1) * GameManager.pixelRatio() * textScale * maxZoom;
		
		textMesh = (textObject.GetComponent("TextMesh") as TextMesh);
		// Starts fully transparent, so Update's fade decides when the text appears.
		textObject.renderer.material.color = new Color(0, 0, 0, 0);
		textMesh.text = text;
	}
	
	/// <summary>
	/// Each call adds the edge offsets to position again, so this should run once before the
	/// message is drawn or updated.
	/// </summary>
	public virtual void  SetSkin (GUIStyle _skin, GameObject _textObject, GameManager _gm)
    {
		fadeAlpha = 0;
		skin = _skin;
		gm = _gm;
		
		// Example: right at screen width 960 and ratio 2 adds 480.
		if(right) position.x += Screen.width / GameManager.pixelRatio();

		if(top) position.y += Screen.height / GameManager.pixelRatio();

		if(left) position.x -= Screen.width / GameManager.pixelRatio();

		if(bottom) position.y -= Screen.height / GameManager.pixelRatio();
		
		textInstance = _textObject;
		if(!string.IsNullOrEmpty(text)) CreateTextObject();
		
		if(planeImage.bg)
        {
			float maxZoom = 1f;
			if(restrict) maxZoom = Screen.height /(320 * GameManager.pixelRatio()) * 2;
			if(maxZoom > 1f) maxZoom = 1f;
			
			planeImage.planeInstance = (GameObject) Object.Instantiate(planeImage.planeObject, new Vector3((restrictAll)?maxZoom * position.x * GameManager.pixelRatio() : 1 * position.x * GameManager.pixelRatio(), maxZoom * position.y * GameManager.pixelRatio(), planeImage.zOffset), Quaternion.identity);
			
			// fillScreen ignores the image size. Otherwise image must be set, because its width
			// and height, times maxZoom, ratio and planeImage.scale, give the plane size.
			if(planeImage.fillScreen) planeImage.planeInstance.transform.localScale = new Vector3(Screen.width, Screen.height, 1) * GameManager.pixelRatio();
			else planeImage.planeInstance.transform.localScale = new Vector3(image.width * maxZoom, image.height * maxZoom, 1) * GameManager.pixelRatio() * planeImage.scale;
			
			planeImage.planeInstance.renderer.material.mainTexture = image;
			// Color is a struct, so the alpha is changed on a copy and written back; the plane
			// starts invisible like the text.
			Color planeColor = planeImage.planeInstance.renderer.material.color;
			planeColor.a = 0;
			planeImage.planeInstance.renderer.material.color = planeColor;
		}
		
		// One Update pass applies the alpha and any preference cap right away.
		Update();

	}
	
	public virtual void  Draw ()
    {
		if(this.edit)
        {
			if(textObject)
            {
				textObject.transform.position = new Vector3(position.x * GameManager.pixelRatio(), position.y * GameManager.pixelRatio(), zOffset);
				textObject.transform.localScale = new Vector3(1, 1, 1) * GameManager.pixelRatio() * textScale;
				textMesh.text = text;
			}
			
			if(planeImage.bg) planeImage.planeInstance.transform.position = new Vector3(position.x * GameManager.pixelRatio(), position.y * GameManager.pixelRatio(), zOffset);
		}
		
		// The tint's alpha is replaced by fadeAlpha, so every GUI draw below fades with the
		// message.
		GUI.color = color;
		Color guiColor = GUI.color;
		guiColor.a = fadeAlpha;
		GUI.color = guiColor;
		float maxZoom;
		
		// Only one 2D form is drawn: the logo 30×27 units from the bottom-left corner, a texture
		// in specific.position, or a label. With a background plane, only the plane shows the
		// image.
		if(launchSurvival) DrawLogo(image, 30f, 27f, 0.8f, true, false);
		else if(specific.specific)
        {
			maxZoom = 1f;
			if(restrict) maxZoom = Screen.height /(320 * GameManager.pixelRatio()) * 2;
			if(maxZoom > 1f) maxZoom = 1f;
			
			DrawTexture(image, specific.position.x * maxZoom, specific.position.y * maxZoom, specific.position.width * maxZoom, specific.position.height * maxZoom, 1f, false, false, false);
		}
		
		else if(!planeImage.bg) DrawLabel(image, text, position.x, position.y, 1f, false, false);
		
		// Clicks are ignored until the message is at least 70% faded in.
		if(button.isButton && fadeAlpha >= 0.7f)
        {
			maxZoom = 1f;
			if(restrict) maxZoom = Screen.height /(320 * GameManager.pixelRatio()) * 2;
			if(maxZoom > 1f) maxZoom = 1f;
			
			if(button.slider == true)
			{
				// Mouse position relative to screen centre, with y flipped to GUI's downward axis,
				// then divided by pixelRatio to match buttonRect units.
				Vector2 pos = new Vector2(Input.mousePosition.x - Screen.width * 0.5f, -(Input.mousePosition.y - Screen.height * 0.5f));
				
				pos /= GameManager.pixelRatio();
				
				float x1 = button.buttonRect.x - button.buttonRect.width * 0.5f;
				float x2 = button.buttonRect.x + button.buttonRect.width * 0.5f;
				// Only the y bounds are scaled by maxZoom.
				float y1 = (button.buttonRect.y - button.buttonRect.height * 0.5f) * maxZoom;
				float y2 = (button.buttonRect.y + button.buttonRect.height * 0.5f) * maxZoom;
				
				if(pos.x > x1 && pos.x < x2
				&& pos.y > y1 && pos.y < y2
				&& Input.GetMouseButton(0))
				{
					// Maps mouse x to 0..1, with a 5-unit left margin, over 95% of the track. For
					// a 200-wide rect centred at 0, x1 is -100, so mouse x 0 gives 95/190 = 0.5.
					float percentage = (pos.x - x1 - 5) / ((x2 - x1) * 0.95f);
					
					if(percentage < 0) percentage = 0;
					if(percentage > 1) percentage = 1;
					
					// Stored only while the left button is held inside the rect; the knob below
					// always reads the stored value.
					PreviewLabs.PlayerPrefs.SetFloat(button.prefString, percentage);
				}
				
				// The 5×13 knob is drawn native (pixelRatio scaling) at the stored fraction along
				// the track.
				DrawTexture(image, (PreviewLabs.PlayerPrefs.GetFloat(button.prefString) * (x2 - x1) + x1) * maxZoom, (button.buttonRect.y - 1) * maxZoom, 5, 13, maxZoom, false, false, true);
			}
			else if(DrawButton(button.buttonRect.x, button.buttonRect.y, button.buttonRect.width, button.buttonRect.height))
			{
				// A press stores prefValue and sets BlockCannon to 2. It clears bullets through
				// the manager only when SetSkin was given one.
				if(button.FlurryString != null) FlurryBinding.logEvent(button.FlurryString, false);
				PreviewLabs.PlayerPrefs.SetInt(button.prefString, button.prefValue);
				PreviewLabs.PlayerPrefs.SetInt("BlockCannon", 2);
				
				if(gm) gm.ClearBullets();
			}
		}
	}
	
	/// <summary>
	/// Fades toward maxAlpha while shown and to 0 once hidden, runs a timed message out, holds the
	/// alpha down while a preference check fails, and passes the alpha to the text and plane.
	/// </summary>
	public virtual void  Update ()
    {
		if(show && timer > 0)
        {
			timer -= Time.deltaTime;
			if(timer <= 0 && !persistent) fadeOut();
		}
		
		if(show)
        {
			if(fadeAlpha < maxAlpha)
            {
				fadeAlpha += inSpeed * Time.deltaTime;
				if(fadeAlpha > maxAlpha) fadeAlpha = maxAlpha;
			}
		}
		else if(fadeAlpha > 0)
        {
			fadeAlpha -= outSpeed * Time.deltaTime;
			if(fadeAlpha < 0) fadeAlpha = 0;
		}
		
		if(checkPreference.check)
        {
			int stored = PreviewLabs.PlayerPrefs.GetInt(checkPreference.prefString);
			// greaterThan wins over lessThan; with neither set, equality is tested. Example:
			// prefValue 3 with greaterThan and stored 2 fails, so each frame the alpha is clipped
			// to checkPreference.maxAlpha while the fade keeps rising.
			bool holds = checkPreference.greaterThan ? stored > checkPreference.prefValue
				: checkPreference.lessThan ? stored < checkPreference.prefValue
				: stored == checkPreference.prefValue;
			if(!holds && fadeAlpha > checkPreference.maxAlpha) fadeAlpha = checkPreference.maxAlpha;
		}
		
		if(textObject != null) SetAlpha(textObject, fadeAlpha);
		if(planeImage.bg && planeImage.planeInstance != null) SetAlpha(planeImage.planeInstance, fadeAlpha);
	}
	
	private void  SetAlpha (GameObject target, float alpha)
    {
		// Material colours are structs: read, change the alpha, write back, leaving RGB as is.
		Color c = target.renderer.material.color;
		c.a = alpha;
		target.renderer.material.color = c;
	}
	
	public virtual void  fadeIn ()
    {
		show = true;
		// Resets timer to duration; DrawForSeconds sets its own seconds after this.
		timer = duration;
		PreviewLabs.PlayerPrefs.SetFloat("TutorialScale", tutorialScale);
	}
	
	public virtual void  fadeOut ()
    {
		show = false;
	}
	
	public virtual void  DrawForSeconds (float seconds)
    {
		fadeIn();
		timer = seconds;
	}
	
	public virtual void  SetTexture (Texture2D _image)
    {
		image = _image;
		
		// Needs planeInstance from SetSkin. A null image hides the plane; otherwise the plane is
		// resized to the new image without maxZoom.
		if(planeImage.bg)
        {
			planeImage.planeInstance.renderer.material.mainTexture = image;
			if(image == null) planeImage.planeInstance.renderer.enabled = false;
			else
            {
				planeImage.planeInstance.renderer.enabled = true;
				planeImage.planeInstance.transform.localScale = new Vector3(image.width, image.height, 1) * GameManager.pixelRatio() * planeImage.scale;
			}
		}
	}
	
	public virtual void  DrawLabel (Texture2D image, string text, float x, float y, float scale, bool bottom, bool right)
    {
		// Scale against a 960-wide reference: width 480 gives 0.5, 960 gives 1, and wider screens
		// stay at 1.
		float maxSize = Screen.width / 480.0f * 0.5f;
		if(maxSize > 1) maxSize = 1;
		
		// Without an image a 200×200 box is assumed, and nothing is drawn.
		float width = 200;
		float height = 200;
		
		if(image != null)
        {
			width = image.width * scale * maxSize;
			height = image.height * scale * maxSize;
		}
		
		// Centres the box on screen middle plus offset. Screen width 480, maxSize 0.5, a 100-wide
		// image and x 40 give 20 − 25 + 240 = 235.
		float finalX = x * maxSize - width / 2 + Screen.width / 2;
		float finalY = y * maxSize - height / 2 + Screen.height / 2;
		
		if(bottom) finalY = Screen.height / 2 - (height / 2 + finalY);
		if(right) finalX = Screen.width / 2 - (width / 2 + finalX);
		
		// Nothing is drawn until SetSkin has supplied a style.
		if(skin == null) return ;
		if(image != null) GUI.DrawTexture(new Rect(finalX, finalY, width, height), image);
	}
	
	public virtual void  DrawLogo (Texture2D image, float x, float y, float scale, bool bottom, bool right)
    {
		float maxSize = Screen.width / 480.0f * 0.5f;
		if(maxSize > 1) maxSize = 1;
		
		float finalX = x * maxSize;
		float finalY = y * maxSize;
		
		float width = image.width * scale * maxSize;
		float height = image.height * scale * maxSize;
		
		// Offsets count from the top-left corner, or from the bottom or right edge when flagged.
		// Height 640, maxSize 1, an image 50 high at scale 0.8 and y 27 give 640 − (40 + 27) =
		// 573.
		if(bottom) finalY = Screen.height - (height + finalY);
		if(right) finalX = Screen.width - (width + finalX);
		
		GUI.Label(new Rect(finalX, finalY, width, height), image, skin);
	}
	
	public virtual bool  DrawButton (float x, float y, float width, float height)
    {
		float maxSize = 1f;
		if(restrict) maxSize = Screen.height /(320 * GameManager.pixelRatio()) * 2;
		if(maxSize > 1f) maxSize = 1f;
		
		float generalRatio = GameManager.pixelRatio();
		// Width and x shrink by maxSize only under restrictAll; height and y always do. x and y
		// are centre offsets from screen middle.
		width *= generalRatio * ((restrictAll)?maxSize : 1);
		height *= generalRatio * maxSize;
		
		float finalX = x * generalRatio * ((restrictAll)?maxSize : 1) + Screen.width / 2 - width / 2;
		float finalY = y * generalRatio * maxSize - height / 2 + Screen.height / 2;

		bool pressed;
		
		if(button.show) pressed = GUI.Button(new Rect(finalX, finalY, width, height), null as Texture2D);
		else
        {
			// A hidden button sets GUI alpha to 0 and uses an empty style, giving an invisible hit
			// area. Draws that follow in the same GUI pass keep that alpha.
			Color guiColor = GUI.color;
			guiColor.a = 0;
			GUI.color = guiColor;
			pressed = GUI.Button(new Rect(finalX, finalY, width, height), null as Texture2D, new GUIStyle());
		}
		
		return pressed;
	}

	public virtual void  DrawTexture (Texture2D image, float x, float y, float width, float height, float scale, bool bottom, bool right, bool native)
    {
		if(!image) return ;
		
		float maxSize;

		// native scales by pixelRatio. Otherwise the 960-wide reference ratio is used, and here it
		// is not capped at 1, so width 1920 gives 2.
		if(!native) maxSize = Screen.width / 480.0f * 0.5f;
		else maxSize = GameManager.pixelRatio();
		
		width *= maxSize;
		height *= maxSize;
		
		float finalX = x * maxSize - width / 2 + Screen.width / 2;
		float finalY = y * maxSize - height / 2 + Screen.height / 2;
		
		if(bottom) finalY = Screen.height / 2 - (height / 2 + finalY);
		if(right) finalX = Screen.width / 2 - (width / 2 + finalX);
		
		GUI.DrawTexture(new Rect(finalX, finalY, width, height), image);
	}
	
	public virtual void  SetColor (Color _color)
    {
		color = _color;
		
		if(textObject != null)
        {
			// Keeps the current fade alpha, so a colour change does not make the text jump visible
			// or vanish.
			float alpha = textObject.renderer.material.color.a;
			textObject.renderer.material.color = _color;
			Color textColor = textObject.renderer.material.color;
			textColor.a = alpha;
			textObject.renderer.material.color = textColor;
		}
	}
	/// <summary>
	/// Clickable area or slider track; buttonRect x and y are its centre offset from screen middle
	/// in pixel-ratio units.
	/// </summary>
	[System.Serializable]
	public class ButtonDisplay {
		public Rect buttonRect;
		
		public bool isButton;
		
		public string prefString;
		
		public int prefValue;
		
		public bool show;
		
		public bool slider;
		
		public string FlurryString;
		
	}
	/// <summary>
	/// Caps fadeAlpha at its own maxAlpha whenever the stored preference fails the chosen
	/// comparison.
	/// </summary>
	[System.Serializable]
	public class CheckPreference {
		public bool check;
		
		public string prefString;
		
		public int prefValue;
		
		public bool greaterThan;
		
		public bool lessThan;
		
		public float maxAlpha;
		
	}
	/// <summary>
	/// Rect for the image, with x and y as centre offsets, scaled by maxZoom in Draw.
	/// </summary>
	[System.Serializable]
	public class SpecificImage {
		public bool specific;
		
		public Rect position;
		
	}
	/// <summary>
	/// Textured scene plane used instead of GUI drawing; SetSkin fills planeInstance.
	/// </summary>
	[System.Serializable]
	public class image3D {
		public bool bg;
		
		public GameObject planeObject;
		
		public GameObject planeInstance;
		
		public float scale;
		
		public float zOffset;
		
		public bool fillScreen;
		
	}
	
	
	
}
