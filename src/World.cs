/*
 * Holds one world's level prefabs, draws its level-select grid with Unity GUI calls from an OnGUI
 * pass, and loads the chosen level. Setup copies PreloadedLevels into Levels and picks a starting
 * level. ChangeLevel hands the picked Level the GameManager given to RegisterGameManager, so that
 * Level can apply its gravity and spawner. Draw and DrawSecondary lay out five buttons per row and
 * dim those past the saved progress; on a click they rebuild the list and load that level.
 */
using System;
using UnityEngine;
using PreviewLabs;
using Boo.Lang.Runtime;
using UnityScript.Lang;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

[Serializable]
public class World
{
    public Texture2D titleBanner;
    public bool right;
    public bool bottom;
    public Vector2 titlePosition;
    public float buttonYStart;
    public int themeIndex;
    public int levels;
    public int buttonXOffset;
    public float pixelRatio;
    public float buttonSize;

    public GameObject[] PreloadedLevels;
    private UnityScript.Lang.Array Levels;
    public int StartingLevel;
    public bool Static;

    private float ChangeTimer = 20;

	private Level currLevel;
	public int currLevelIndex;
	private GameManager gm;
	
	public virtual  void RegisterGameManager (GameManager _gm)
	{
		this.gm = _gm;
	}
	
	public virtual  void Setup ()
	{
		this.Levels = new UnityScript.Lang.Array();
		foreach(GameObject obj in PreloadedLevels)
        {
			this.Levels.Add(obj);
        }

		if(Levels.length > 0)
        {
			// An out-of-range StartingLevel is overwritten with 0, so with 3 levels a value of 5
			// starts at 0; Setup selects currLevel but does not load it.
			if(StartingLevel >= Levels.length)
				StartingLevel = 0;
			this.currLevel = ((this.Levels[this.StartingLevel] as GameObject).GetComponent("LevelScript") as LevelScript).level;
            currLevelIndex = StartingLevel;
        }

        levels = Levels.length;
	}

	public virtual  void Reload ()
	{
		this.ChangeLevel(this.currLevelIndex);
	}
	
	public virtual  bool NextLevel ()
	{
		// At the last level nothing loads and false is returned, so callers can tell the world is
		// finished.
		if(this.currLevelIndex == (this.Levels.length - 1))
			return false;
		
		this.ChangeLevel((this.currLevelIndex + 1));
		return true;
	}
	
	public virtual  void ChangeLevel (int index)
	{
		this.currLevelIndex = index;
		// An index at or past the count wraps to 0, so ChangeLevel(5) with 5 levels loads level 0.
		if(this.currLevelIndex >= this.Levels.length)
			this.currLevelIndex = 0;
		this.currLevel = ((this.Levels[this.currLevelIndex] as GameObject).GetComponent("LevelScript") as LevelScript).level;
		this.currLevel.LoadLevel(this.gm);
	}


	public virtual  int Draw (Texture2D button, float ButtonPadding, GUIStyle skin, float Offset)
	{
        // Scales from a 960-pixel-wide reference: a 480-wide screen gives 0.5, 960 gives 1.
        pixelRatio = Screen.width/480f * .5f;

        bool dimmed = false;

        // Resets the tint to white but keeps the caller's alpha, so a fading menu still fades.
        float guiAlpha = GUI.color.a;

        GUI.color = Color.white;

        Color tempColor = GUI.color;
        tempColor.a = guiAlpha;
        GUI.color = tempColor;
        
        Rect R = new Rect();

        if (titleBanner != null)
			DrawLabel(titleBanner,titlePosition.x,titlePosition.y,1,bottom,right,skin, Offset, 0);
        
		if(button != null)
		{
            buttonSize = (button.width * ButtonPadding) * pixelRatio;
            // Centres the grid: a 100-pixel button with padding 1.2 and ratio 1 gives buttonSize
            // 120 and an offset of (960 - 660) / 2 = 150.
            buttonXOffset = (int)((Screen.width - 5.5f * buttonSize)/2.0f);


			int i = 0;
			while(i < this.Levels.length && PlayerPrefs.GetInt("ShopMenu") == 0)
			{
                // The first index above the saved progress for themeIndex switches to a half-grey,
                // half-alpha tint, and dimmed is never cleared; with progress 2, buttons 0 to 2
                // stay active.
                if(PlayerPrefs.GetInt("World" + themeIndex + "Level") < i && !dimmed)
                {
                    dimmed = true;
                    guiAlpha = GUI.color.a;
                    GUI.color = new Color(0.5f,0.5f,0.5f,guiAlpha * 0.5f);
                }

                // i % 5 is the column and i / 5 the row, stepped by the padded buttonSize, so i 7
                // lands in column 2, row 1.
                R = new Rect(buttonXOffset + (i % 5) * buttonSize + Offset*pixelRatio, buttonYStart * pixelRatio + (i/5) * buttonSize,button.width * pixelRatio,button.height * pixelRatio);

                // A dimmed button still draws but its click is ignored; a valid click loads level
                // i and returns 0 at once, skipping the rest of this frame's drawing.
                if(GUI.Button(R, button, skin) && !dimmed)
				{
					Setup();
					ChangeLevel(i);
					return 0;
				}

				i++;
			}

			GUI.color = Color.black;
			
			i = 0;
			while(i < this.Levels.length && PlayerPrefs.GetInt("ShopMenu") == 0)
			{
                R = new Rect(buttonXOffset + (i % 5) * buttonSize + Offset*pixelRatio, buttonYStart * pixelRatio + (i/5) * buttonSize,button.width * pixelRatio,button.height * pixelRatio);
                R.x -= 5;
                R.y += 5;
                // One-based and padded to two digits: i 0 gives 01, i 9 gives 10.
                string s = ((i < 9) ? "0" : "") + (i + 1);
                GUI.Label(R,s,skin);
				i++;
			}
		}
		// -1 means no pick this frame, including when button is null or the shop menu is open.
		return -1;
	}



    /// <summary>
    /// Same as Draw but shifted one screen width right.
    /// </summary>
    public virtual int DrawSecondary (Texture2D button, float ButtonPadding, GUIStyle skin, float Offset)
	{
        pixelRatio = Screen.width/480f * .5f;
        
        bool dimmed = false;
        
        float guiAlpha = GUI.color.a;
        
        GUI.color = Color.white;
        
        Color tempColor = GUI.color;
        tempColor.a = guiAlpha;
        GUI.color = tempColor;
        
        Rect R = new Rect();
        
        if (titleBanner != null)
            DrawLabelSecondary(titleBanner,titlePosition.x,titlePosition.y,1,bottom,right,skin, Offset, 0);
        
        if(button != null)
        {
            buttonSize = (button.width * ButtonPadding) * pixelRatio;
            buttonXOffset = (int)((Screen.width - 5.5f * buttonSize)/2.0f);
            
			int i = 0;
			while(i < this.Levels.length && PlayerPrefs.GetInt("ShopMenu") == 0)
			{
                if(PlayerPrefs.GetInt("World" + themeIndex + "Level") < i && !dimmed)
                {
                    dimmed = true;
                    guiAlpha = GUI.color.a;
                    GUI.color = new Color(0.5f,0.5f,0.5f,guiAlpha * 0.5f);
                }

                R = new Rect(buttonXOffset + (i % 5) * buttonSize + Screen.width + Offset*pixelRatio, buttonYStart * pixelRatio + (i/5) * buttonSize,button.width * pixelRatio,button.height * pixelRatio);
                        
                if(GUI.Button(R, button, skin) && !dimmed)
				{
                    Setup();
					ChangeLevel(i);
					return 0;
				}
				
				i++;
			}
			
			GUI.color = Color.black;
			
			i = 0;
			while(i < this.Levels.length && PlayerPrefs.GetInt("ShopMenu") == 0)
			{
                R = new Rect(buttonXOffset + (i % 5) * buttonSize + Screen.width + Offset*pixelRatio, buttonYStart * pixelRatio + (i/5) * buttonSize,button.width * pixelRatio,button.height * pixelRatio);
                R.x -= 5;
                R.y += 5;
                string s = ((i < 9) ? "0" : "") + (i + 1);
                GUI.Label(R,s,skin);
				i++;
			}
		}
		return -1;
	}






    /// <summary>
    /// Takes reference pixels and scales them by the pixelRatio last set by Draw or DrawSecondary.
    /// </summary>
    public virtual void DrawLabel(Texture2D image, float x, float y, float scale, bool bottom, bool right, GUIStyle skin, float xOffset, float yOffset)
	{
        float X = x * pixelRatio;
        float Y = y * pixelRatio;
        
        float W = image.width * scale * pixelRatio;
        float H = image.height * scale * pixelRatio;
        
        if (bottom)
        {
            // Measures y up from the bottom: screen height 800, H 100 and Y 20 put the top at 680;
            // right does the same for x.
            Y = Screen.height - (H + Y);
        }
        if (right)
        {
            X = Screen.width - (W + X);
        }
        
        GUI.Label(new Rect(xOffset * pixelRatio + X, yOffset * pixelRatio + Y, W, H), image, skin);
    }



    public virtual void DrawLabelSecondary(Texture2D image, float x, float y, float scale, bool bottom, bool right, GUIStyle skin, float xOffset, float yOffset)
	{
        float X = x * pixelRatio;
        float Y = y * pixelRatio;
        
        float W = image.width * scale * pixelRatio;
        float H = image.height * scale * pixelRatio;
        
        if (bottom)
        {
            Y = Screen.height - (H + Y);
        }
        if (right)
        {
            X = Screen.width - (W + X);
        }
        
        // The added Screen.width puts the label one screen to the right.
        GUI.Label(new Rect(xOffset * pixelRatio + X + Screen.width, yOffset * pixelRatio + Y, W, H), image, skin);
    }
}
