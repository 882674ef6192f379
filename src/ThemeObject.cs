/*
 * Binds a prefab to a theme texture and base color and writes them into the prefab's shared
 * material, so every user of that material changes.
 */
using UnityEngine;

[System.Serializable]
public class randColor
{
	public float Red = 1f;
	public float Green = 1f;
	public float Blue = 1f;
}

[System.Serializable]
public class ThemeObject
{
	
	public GameObject prefab;

	public Texture themeTexture;
	public AudioClip collisionSound;
	
	public Color baseColor = Color.white;
	public randColor colorRandomization;
	
	//Called by theme to prep our image locally
	public virtual void PrepTexture()
	{
		// Only shaders with _BlendTex get the blend setup, and the blend color starts transparent.
		if (prefab.renderer.sharedMaterial.HasProperty("_BlendTex")) {
			prefab.renderer.sharedMaterial.SetTexture("_BlendTex", themeTexture);
			Color cA = baseColor;
			cA.a = 0;
			prefab.renderer.sharedMaterial.SetColor("_BlendColor", cA);
		}
	}
	
	public virtual Texture GetTexture()
	{
		return themeTexture;
	}
	
	public virtual void Fade(float timer) {
		if (prefab == null)
			return;
		
		// timer runs from 0 to 1: at 0.25 the main alpha is 0.25 and the blend alpha is 0.75; from
		// 1 on the material is fully opaque and the blend color is left as it is.
		if (timer >= 1.0f) {
			Color tempC = prefab.renderer.sharedMaterial.color;
			tempC.a = 1;
			prefab.renderer.sharedMaterial.color = tempC;
		} else {
			float tempAlpha = Mathf.Lerp(0,1,timer);
			Color tC = prefab.renderer.sharedMaterial.color;
			tC.a = tempAlpha;
			prefab.renderer.sharedMaterial.color = tC;
			if (prefab.renderer.sharedMaterial.HasProperty("_BlendColor")) {
				Color c = prefab.renderer.sharedMaterial.GetColor("_BlendColor");
				c.a = Mathf.Lerp(1,0,timer);
				prefab.renderer.sharedMaterial.SetColor("_BlendColor", c);	
			}
		}
	}
	//Load at every switch, saves some memory, keeps only current texture in ram	
	public virtual void LoadTexture()
	{
		//Assign the texture to the prefab so it will load
		prefab.renderer.sharedMaterial.mainTexture = themeTexture;
		prefab.renderer.sharedMaterial.color = baseColor;
		// Clearing the blend color to transparent leaves only the new main texture showing.
		if (prefab.renderer.sharedMaterial.HasProperty("_BlendColor")) {
			prefab.renderer.sharedMaterial.SetColor("_Color", baseColor);
			prefab.renderer.sharedMaterial.SetColor("_BlendColor",new Color(0,0,0,0));
		}
	}
	

}
