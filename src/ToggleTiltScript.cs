/*
 * Menu with two GUILayout buttons: one switches between tilt and touch control and stores the
 * choice, the other starts loading the "game" scene. Main reads the stored mode and caches the
 * GUIText. Once play is pressed, Update shows streaming progress and loads the level when
 * streaming reaches 1.
 */
using UnityEngine;
using Boo.Lang;

[System.Serializable]
public class ToggleTiltScript : MonoBehaviour {
    public Texture2D[] TiltTextures;
    public Texture2D PlayTexture;
    public GUIStyle skin;
    public Rect Position;
	
		private bool loadLevel;
		
	  private int tilt;
	  
	  private GUIText loadText;

    public virtual void Start(){

	    float ratio = GameManager.pixelRatio();
        Position.x += Screen.width * 0.5f * ratio;
        Position.y += Screen.height* 0.5f * ratio;
    }

    public virtual void OnGUI(){

        Texture2D tiltTexture = ((tilt == 1) ? TiltTextures[1] : TiltTextures[0]);

        if(GUILayout.Button(tiltTexture, skin)){
            // Alternates tilt between 0 and 1.
            tilt = (tilt + 1) % 2;
            // The cannon's TiltMode is 0 for tilt and 1 for touch.
            PreviewLabs.PlayerPrefs.SetInt("TiltMode", 1 - tilt);
            tiltTexture = ((tilt == 1) ? TiltTextures[1] : TiltTextures[0]);		
        }
        
        if(GUILayout.Button(PlayTexture, skin))
          loadLevel = true;
    }
    
  public virtual void Update()
  {
    if(loadLevel == true)
      {
          float progress = Application.GetStreamProgressForLevel("game");
          
          if(progress == 1)
          Application.LoadLevel("game");
          loadText.text = "";
          // One "[|]" per 2% streamed, so a progress of 0.5 gives about 25 segments.
          for(float i = 0; i < progress; i += 0.02f)
            loadText.text += "[|]";
          
      }  
  }
  
  public virtual void Main()
  {
    	// The engine calls Main before Start, as the old script runtime did.
    	tilt = 1 - PreviewLabs.PlayerPrefs.GetInt("TiltMode");
    	loadText = GetComponent("GUIText") as GUIText;
  }
}
