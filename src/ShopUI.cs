/*
 * Draws a fading shop overlay with the immediate-mode GUI: a horizontally swipeable carousel of
 * cannon images, point and theme panels, an exit button and three mode buttons. Update moves
 * menuAlpha toward 1 or 0 depending on menuOn, and OnGUI scales the alpha of what it draws by that
 * value, skipping all drawing once the menu is closed and fully faded. SetSlides must run before
 * the cannon view is drawn, because OnGUI indexes cannons and reads selectedCannon. Touch drags
 * and the coasting velocity accumulate into xOffset, which is turned into whole-step shifts of
 * cannonOffset. Picking a cannon passes its index to a GameManager on the same object.
 */
using UnityEngine;
using System;

using UnityScript.Lang;

[Serializable]
public class ShopUI : MonoBehaviour
{
    public Texture2D background;
    public Texture2D cannon;
    public Texture2D cannonLock;
    public Texture2D theme;
    public Texture2D themeLock;
    public Texture2D point;
    public Texture2D exitShop;
    public Texture2D modeSelect;
    public Texture2D frostTexture;
    public Color frostColor;
    /// <summary>
    /// Base width, in source pixels, of one carousel step; each step spans CannonImageWidth * 0.25
    /// * 1.3 units, which is 41.6 at the default 128.
    /// </summary>
    public float CannonImageWidth = 128;
    public GUIStyle[] skin;
    private CannonSlide[] cannons;
    private UnityScript.Lang.Array cannonObjects;
    public int numCannons = 5;
    public bool menuOn = true;
    public bool cannonMode = true;
    public bool themeMode;
    public bool pointMode;
    /// <summary>
    /// (-999, -999) marks that no finger is down, so the first touch of a drag sets the start point
    /// instead of producing a jump.
    /// </summary>
    public Vector2 lastTouch;
    /// <summary>
    /// Smoothed per-frame drag distance; after release it decays toward 0 and keeps the carousel
    /// scrolling.
    /// </summary>
    public float xVel = 0;
    public float friction = 0.010f;
    private int skinIndex;
    /// <summary>
    /// Index of the first visible cannon; OnGUI wraps it back into 0..numCannons-1 at the start of
    /// each call.
    /// </summary>
    public int cannonOffset;
    private CannonSlide selectedCannon;
    /// <summary>
    /// Fade level in 0..1, stepped by Update at 3 per second, so a full fade takes about a third of
    /// a second.
    /// </summary>
    private float menuAlpha;
    /// <summary>
    /// Screen width relative to 480, halved. Start sets it unclamped, DrawLabel and DrawGun reset
    /// it clamped to at most 1, and DrawButton and the mode buttons reuse whatever value was last
    /// set.
    /// </summary>
    private float pixelRatio;
    /// <summary>
    /// Sub-step scroll offset; once it passes one step in either direction, a whole step moves into
    /// cannonOffset.
    /// </summary>
    public float xOffset;
    private bool wasZero;
    public virtual void Start()
    {
        // At 960 px wide this gives 1; at 480 px it gives 0.5.
        pixelRatio = Screen.width / 480.0f * 0.5f;
        lastTouch = new Vector2(-999, -999);
        // Picks a GUIStyle by screen width, so skin needs an entry at index 2 on screens 1000 px
        // or wider.
        if (Screen.width < 500)
            skinIndex = 0;
        else if (Screen.width < 1000)
            skinIndex = 1;
        else
            skinIndex = 2;
    }
    public virtual void SetSlides(CannonSlide[] _cannons)
    {
        cannons = _cannons;
        // An empty array throws here, because the first slide becomes the initial selection.
        selectedCannon = cannons[0];
    }
    public virtual float GetAlpha()
    {
        return menuAlpha;
    }    

	public virtual void Update()
	{
		if(menuOn)
		{
			if(menuAlpha < 1)
			{
				// Frame-rate independent fade of 3 alpha units per second, clamped to 1.
				menuAlpha = menuAlpha + Time.deltaTime * 3;
				if(menuAlpha > 1)
					menuAlpha = 1;
			}
		}
		else if(menuAlpha > 0)
		{
			menuAlpha = menuAlpha - Time.deltaTime * 3;
			if(menuAlpha < 0)
				menuAlpha = 0;
		}
	}
	
    /// <summary>
    /// Flips the open state: "ShopMenu" is stored as 1 when the menu was closed and 0 when it was
    /// open, and menuOn is read back from the stored value.
    /// </summary>
    public virtual void ToggleMenu()
    {
        PreviewLabs.PlayerPrefs.SetInt("ShopMenu", menuOn ? 0 : 1);
        menuOn = PreviewLabs.PlayerPrefs.GetInt("ShopMenu") == 1;
    }
    public virtual void OnGUI()
    {
		// While closed and fully faded, nothing is drawn and touch input is not read for
		// scrolling.
		if(!menuOn && menuAlpha == 0)	
			return;
        Vector2 touch;
        float diff;
        if (Input.touchCount > 0)
        {
            touch = Input.touches[0].position;
            // On the first frame of a drag, starting from the current point makes diff 0, so the
            // view does not jump.
            if (lastTouch.x == -999)
            {
                lastTouch = touch;
                xVel = 0;
            }
            // A finger moving left lowers touch.x, which makes diff positive and increases
            // xOffset.
            diff = lastTouch.x - touch.x;
            // Lerping by 0.1 smooths the drag speed that is kept for coasting after release.
            xVel = Mathf.Lerp(xVel, diff, 0.1f);
            lastTouch = touch;
            xOffset += diff;
        }
        else
        {
            if (lastTouch.x != -999)
                lastTouch.x = -999;
            // With no touch, the velocity loses 10% per frame and snaps to 0 below 1 unit; for
            // example 10 becomes 9, then 8.1, and so on until it drops under 1.
            xVel = Mathf.Lerp(xVel, 0, 0.1f);
            if (Mathf.Abs(xVel) < 1.0f)
                xVel = 0;
            xOffset += xVel;
        }
        // Brings the previous frame's step change back into range before anything is drawn.
        if (cannonOffset < 0)
            cannonOffset += numCannons;
        else if (cannonOffset >= numCannons)
            cannonOffset -= numCannons;
        // Height-to-width ratio times 1.5; on a 960x640 landscape screen this is 1.0.
        float scale = Screen.height * 1.0f / (Screen.width * 1.0f) * 1.5f;
        // The drawing position for this frame is taken before xOffset is wrapped below.
        float xScreenOffset = xOffset;
        // Crossing one step in either direction shifts one cannon and keeps the remainder; for
        // example, at width 128 an offset of 50 becomes 8.4 and cannonOffset increases by 1.
        if (xOffset >= CannonImageWidth * 0.25f * 1.3f)
        {
            xOffset -= CannonImageWidth * 0.25f * 1.3f;
            cannonOffset++;
        }
        else if (xOffset <= -(CannonImageWidth * 0.25f * 1.3f))
        {
            xOffset += CannonImageWidth * 0.25f * 1.3f;
            cannonOffset--;
        }
        // The frost overlay uses frostColor with its alpha scaled by the fade; the textures drawn
        // after it use white at the fade alpha.
        GUI.color = this.frostColor;
        Color clr = GUI.color;
        clr.a *= menuAlpha;
        GUI.color = clr;
        DrawFullScreen(frostTexture);
        GUI.color = Color.white;
        Color clr1 = GUI.color;
        clr1.a = menuAlpha;
        GUI.color = clr1;
        DrawLabel(background, 0, 0, scale, false, false);
        if (this.cannonMode)
        {
            DrawLabel(cannon, 0, (100 * scale), scale, false, false);
            var i = 0;
            var index = 0;
            // Draws at most numCannons slots, centred so that slot numCannons / 2 (integer
            // division, so 2 for 5) sits at x 0.
            for (i = 0; i < this.numCannons && i < cannons.Length; i++)
            {
                // Modulo by cannons.Length lets the visible window wrap around either end of the
                // array; a step back this frame leaves cannonOffset at -1 until the next wrap.
                index = (i + cannonOffset + cannons.Length) % cannons.Length;
                // Normalises each image to a 128 px width before the shared scale is applied.
                float newScale = (128f / cannons[index].image.width);
                DrawGun(cannons[index].image, (this.CannonImageWidth * 0.25f * 1.3f * (i - this.numCannons / 2) - xScreenOffset) * scale, (100 * scale), scale * newScale, false, false, 0, 0);
                // An invisible button over the same rect makes each image clickable; a click
                // selects that cannon and passes its array index to GameManager.SetGun.
                if (DrawButton(cannons[index].image, (1.3f * (this.CannonImageWidth * 0.25f * (i - this.numCannons / 2)) - xScreenOffset) * scale, 100 * scale, scale * newScale, false, false))
                {
                    selectedCannon = cannons[index];
                    (this.GetComponent("GameManager") as GameManager).SetGun(index);
                }
            }
            // Shows the selected cannon enlarged, to the upper right of the screen centre.
            GUI.DrawTexture(new Rect(Screen.width / 2 + 200 * pixelRatio * scale, Screen.height / 2 - 250 * pixelRatio * scale, 128 * pixelRatio * 1.5f * scale, 128 * pixelRatio * 1.5f * scale), selectedCannon.image);
            GUI.Label(new Rect(0, 0, Screen.width, Screen.height), "IIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIII", skin[skinIndex]);
        }
        if (this.pointMode)
            DrawLabel(point, 0, (100 * scale), scale, false, false);
        if (this.themeMode)
            DrawLabel(theme, 0, (100 * scale), scale, false, false);
        // The exit control is drawn at half scale; its button calls ToggleMenu, which closes the
        // menu and starts the fade-out.
        DrawLabel(exitShop, -400 * scale, -250 * scale, 0.5f * scale, false, false);
        if (DrawButton(exitShop, -400 * scale, -240 * scale, 0.5f * scale, false, false))
            this.ToggleMenu();
        DrawLabel(modeSelect, 170 * scale, 250 * scale, scale, false, false);
        // Three invisible buttons split the modeSelect image into cannon, theme and point zones
        // from left to right, and each one sets exactly one mode flag.
        if (GUI.Button(new Rect(Screen.width / 2 + (170 - (modeSelect.width / 4)) * pixelRatio, Screen.height / 2 + (250 - modeSelect.height / 2) * pixelRatio * scale, modeSelect.width / 4 * pixelRatio * scale, modeSelect.height * pixelRatio * scale), (Texture)null, skin[skinIndex]))
        {
            cannonMode = true;
            pointMode = false;
            themeMode = false;
        }
        if (GUI.Button(new Rect(Screen.width / 2 + 170 * pixelRatio, Screen.height / 2 + (250 - modeSelect.height / 2) * pixelRatio * scale, modeSelect.width / 5 * pixelRatio * scale, modeSelect.height * pixelRatio * scale), (Texture)null, skin[skinIndex]))
        {
            cannonMode = false;
            pointMode = false;
            themeMode = true;
        }
        if (GUI.Button(new Rect(Screen.width / 2 + (170 + modeSelect.width / 4.5f) * pixelRatio, Screen.height / 2 + (250 - modeSelect.height / 2) * pixelRatio * scale, modeSelect.width / 5 * pixelRatio * scale, modeSelect.height * pixelRatio * scale), (Texture)null, skin[skinIndex]))
        {
            cannonMode = false;
            pointMode = true;
            themeMode = false;
        }
    }
    /// <summary>
    /// Centres the texture at (x, y), measured from the screen centre in reference units multiplied
    /// by pixelRatio. For example, on a 960 px screen pixelRatio is 1, and a 128 px image at x 0
    /// gets w 128 and _x = 0 - 64 + 480 = 416. With bottom or right set, the coordinate becomes
    /// half the screen minus half the size minus the centred value.
    /// </summary>
    public virtual void DrawLabel(Texture2D image, float x, float y, float scale, bool bottom, bool right)
    {
        pixelRatio = Screen.width / 480.0f * 0.5f;
        if (pixelRatio > 1)
            pixelRatio = 1;
        float w = image.width * scale * pixelRatio;
        float h = image.height * scale * pixelRatio;
        float _x = (x * pixelRatio - w / 2 + Screen.width / 2);
        float _y = (y * pixelRatio - h / 2 + Screen.height / 2);
        if (bottom)
            _y = Screen.height / 2 - (h / 2 + _y);
        if (right)
            _x = Screen.width / 2 - (w / 2 + _x);
        GUI.DrawTexture(new Rect(_x, _y, w, h), image);
    }

    /// <summary>
    /// Uses the same placement maths as DrawLabel and is used for the carousel images.
    /// </summary>
    public virtual void DrawGun(Texture2D image, float x, float y, float scale, bool bottom, bool right, float xMin, float xMax)
    {
        pixelRatio = Screen.width / 480.0f * 0.5f;
        if (pixelRatio > 1)
            pixelRatio = 1;
        float w = image.width * scale * pixelRatio;
        float h = image.height * scale * pixelRatio;
        float _x = (x * pixelRatio - w / 2 + Screen.width / 2);
        float _y = (y * pixelRatio - h / 2 + Screen.height / 2);
        if (bottom)
            _y = Screen.height / 2 - (h / 2 + _y);
        if (right)
            _x = Screen.width / 2 - (w / 2 + _x);
        GUI.DrawTexture(new Rect(_x, _y, w, h), image);
    }

    public virtual void DrawFullScreen(Texture2D image)
    {
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.width), image);
    }

    /// <summary>
    /// Uses DrawLabel's rect maths but does not refresh pixelRatio, so it depends on the value left
    /// by an earlier draw call. It returns true on the frame its invisible button is clicked.
    /// </summary>
    public virtual bool DrawButton(Texture2D image, float x, float y, float scale, bool bottom, bool right)
    {
        float w = image.width * scale * pixelRatio;
        float h = image.height * scale * pixelRatio;
        float _x = (x * pixelRatio - w / 2 + Screen.width / 2);
        float _y = (y * pixelRatio - h / 2 + Screen.height / 2);
        if (bottom)
            _y = Screen.height / 2 - (h / 2 + _y);
        if (right)
            _x = Screen.width / 2 - (w / 2 + _x);
        return GUI.Button(new Rect(_x, _y, w, h), (Texture)null, skin[skinIndex]);
    }

	public virtual void Main(){}
}
