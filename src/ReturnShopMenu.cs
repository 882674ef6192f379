/*
 * Fades in a return-to-shop graphic at the bottom of the screen while the game is idle, outside
 * the shop, in level 1 or the theme menu. In the theme menu it also shows a points icon and count
 * at the top right. Update moves both alphas toward their targets each frame, and OnGUI draws
 * through the GUI colour alpha. gm and mainMenu are set only in Main, so it must run before Update
 * or OnGUI use them.
 */
using UnityEngine;

[System.Serializable]
public class ReturnShopMenu : MonoBehaviour
{
	private GameManager gm;
	
	public Texture2D returnShop;
	
	public Texture2D points;
	
	public GUIStyle[] skin;
	
	private float returnShopAlpha = 0;
	
	private float pixelRatio;
	
	private int skinIndex;
	
	public float ChangeSpeed = 0.15f;
	
	private MainMenu mainMenu; 
	
	private float pointsAlpha = 0;
	
	public void Start()
	{
		// Half the width relative to a 480-pixel baseline; e.g. 960 wide gives 1. DrawLabel later
		// caps it at 1.
		pixelRatio = Screen.width / 480.0f * 0.5f;
		
		if(Screen.width < 500)
		{
			skinIndex = 0;
		}
		else if(Screen.width < 1000)
		{
			skinIndex = 1;
		}
		else
		{
			skinIndex = 2;
		}
	}
	
	public void OnGUI()
	{
		Color c;
		float pointsSpace = 5;
		if(returnShopAlpha > 0)
		{
			c = GUI.color;
			c.a = returnShopAlpha;
			GUI.color = c;
			DrawLabel(returnShop, 0, 0, 1, true, false);
			if(pointsAlpha > 0)
			{
				c = GUI.color;
				c.a = pointsAlpha;
				GUI.color = c;
				float i = PreviewLabs.PlayerPrefs.GetInt("Points");
				// Counts decimal digits, moving the icon left 15 units per digit; e.g. 250 takes
				// three passes, giving pointsSpace 50. Zero points takes none.
				while(i >= 1)
				{
					i *= 0.1f;
					pointsSpace += 15;
				}
				DrawLabel(points, pointsSpace, 2, 0.5f, false, true);
				GUI.color = mainMenu.GetColor();
				c = GUI.color;
				c.a = returnShopAlpha;
				GUI.color = c;
				// The "x" and the count sit left of the right edge by the digit-dependent offset,
				// so longer numbers push them further left.
				GUI.Label(new Rect(Screen.width - (68 + pointsSpace) * pixelRatio, -3.5f, Screen.width, Screen.height), "x", skin[skinIndex]);
				GUI.Label(new Rect(Screen.width - (45 + pointsSpace) * pixelRatio, 0, Screen.width, Screen.height), "" + PreviewLabs.PlayerPrefs.GetInt("Points"), skin[skinIndex]);
			}			
		}
	}
	
	public void Update()
	{
		// Points fade in only while the return graphic is visible and the theme menu flag is 1;
		// otherwise they fade out.
		if(returnShopAlpha > 0)
		{
			if(PreviewLabs.PlayerPrefs.GetInt("ThemeMenu") == 1)
			{
				if(pointsAlpha < 1)
				{
					pointsAlpha += Time.deltaTime / ChangeSpeed;
				}
			}
			else
			{
				if(pointsAlpha > 0)
				{
					pointsAlpha -= Time.deltaTime / ChangeSpeed;
				}
			}
		}
		else
		{
			if(pointsAlpha > 0)
			{
				pointsAlpha -= Time.deltaTime / ChangeSpeed;
			}
		}
		
		// The early return keeps the fade-out below from undoing this frame's fade-in.
		if(!gm.IsPlaying() && !gm.IsGameOver())
		{
			if(PreviewLabs.PlayerPrefs.GetInt("Level") == 1 || PreviewLabs.PlayerPrefs.GetInt("ThemeMenu") == 1)
			{
				if(PreviewLabs.PlayerPrefs.GetInt("ShopMenu") == 0)
				{
					if(returnShopAlpha < 1)
					{
						returnShopAlpha += Time.deltaTime / ChangeSpeed;
					}
					return;
				}
			}
		}
		
		if(returnShopAlpha > 0)
		{
			returnShopAlpha -= Time.deltaTime / ChangeSpeed;
		}
	}
	
	public void DrawLabel(Texture2D image, float x, float y, float scale, bool bottom, bool right)
	{
		// Clamps the shared field itself, so the text labels in OnGUI also use the capped ratio
		// afterwards.
		if(pixelRatio > 1)
		{
			pixelRatio = 1;
		}
		float xOffset = x * pixelRatio;
		float yOffset = y * pixelRatio;
		float width = image.width * scale * pixelRatio;
		float height = image.height * scale * pixelRatio;
		// bottom and right make the offsets count from the opposite screen edges.
		if(bottom == true)
		{
			yOffset = Screen.height - (height + yOffset);
		}
		
		if(right == true)
		{
			xOffset = Screen.width - (width + xOffset);
		}
		GUI.Label(new Rect(xOffset, yOffset, width, height), image);
	}
	
	public void Main()
	{
		gm = GetComponent("GameManager") as GameManager;
		mainMenu = GetComponent("MainMenu") as MainMenu;
	}
}
