/*
 * Holds one theme's settings and applies them. LoadTheme sets scaled gravity, installs the theme's
 * spawner or the default one, starts its music and loads each object's texture, while PrepTheme
 * and Fade pass through to every ThemeObject.
 */
using UnityEngine;

[System.Serializable]
public class Theme : System.IComparable
{
	public string Name;
	public bool Hide = false;
	public string GamecenterBoardID = null;
	public string[] OpenfeintBoardID;
	
	public int placement;
	public bool Active;
	
	public bool Unlock = false;
	
	public bool FullVersionOnly = false;
	
	//Slide Level Complete Image
	public ThemeSlide Slide;
	
	public ThemeObject[] Objects;
	public Vector3 Gravity;
	public AudioClip Music;
	public AudioClip BulletMusic;
	public float Lifetime;
	public GameObject Spawner;
	public ThemeObject[] SpecialObjects;
	
	public Color GUIColor;
	
	public virtual Color GetColor() { return GUIColor; }
	
	public virtual ThemeSlide GetSlide() {
		// Asking for an unlockable theme's slide stores ThemeUnlocked plus the name as 1 in
		// PlayerPrefs.
		if (Unlock)
			PreviewLabs.PlayerPrefs.SetInt(("ThemeUnlocked" + Name),1);
		Slide.themeName = Name;
		Slide.themeLeaderboard = GamecenterBoardID;
		Slide.themeFull = FullVersionOnly;
		return Slide;
	}
	
	public virtual int CompareTo(object other){
        // Any object that is not a Theme compares as equal.
        if(!(other is Theme)){return 0;}
        // Orders by placement, lowest first, as ThemeSystem sorts its themes.
        return placement.CompareTo((other as Theme).placement);
    }
	
	/// <summary>
	/// Does the spawner part of LoadTheme only, without gravity, music or textures.
	/// </summary>
	public virtual void LoadSpawner(GameManager gm) {
		if (Spawner != null)
			gm.SetSpawner(Spawner);
		else
			gm.DefaultSpawner();
	}
		
			
	public virtual void LoadTheme(AudioSource musicSource, GameManager gm)
	{
		Physics.gravity = Gravity * GameManager.pixelRatio();
		if (Spawner != null)
			gm.SetSpawner(Spawner);
		else
			gm.DefaultSpawner();
		
		if (Music != null)
			gm.LoadSong(Music, BulletMusic);
		
		foreach (ThemeObject obj in Objects)
		{
			obj.LoadTexture();
		}
	}
	
	//Preps theme by layering in blend/base
	public virtual void PrepTheme()
	{
		foreach (ThemeObject obj in Objects)
		{
			obj.PrepTexture();
		}
	}
	
	/// <summary>
	/// Returns the texture of the first entry whose prefab is this object, or null when none
	/// matches.
	/// </summary>
	public virtual Texture GetTexture(GameObject @object)
	{
		foreach (ThemeObject obj in Objects)
		{
			if(obj.prefab == @object)
			{
				return obj.GetTexture();
			}

		}
		return null;
	}
	
	public virtual void LoadObject(GameObject @object)
	{
		foreach (ThemeObject obj in Objects)
		{
			if(obj.prefab == @object)
			{
				 obj.LoadTexture();
			}

		}
	}
	
	public virtual void UnloadTheme()
	{
		// Destroys every object tagged SceneElement, whichever theme created it.
		GameObject[] destroy = GameObject.FindGameObjectsWithTag("SceneElement");
		foreach (GameObject obj in destroy)
		{
			UnityEngine.Object.Destroy(obj);
		}
	}
	
	public virtual float GetLifetime() {
		return Lifetime;
	}
	
	public virtual void Fade(float time) {
		foreach (ThemeObject obj in Objects)
			obj.Fade(time);
	}
}
