/*
 * Shows a logo on a quad sized from the texture while loading the "game" scene asynchronously.
 */
using UnityEngine;
using System.Collections;

public class LoadGame : MonoBehaviour {

	public Texture2D logo;
	
	public AsyncOperation async;
	
	public GUIStyle skin;
	public float loadedVal = 1;
	public float scale = 0.9f;
	
	public GameObject @object;
	
	public IEnumerator Start() {
		
		@object.transform.localScale = new Vector3(logo.width,logo.height,1) * scale * 0.25f;
		@object.renderer.material.mainTexture = logo;

	    async = Application.LoadLevelAsync("game");
	
		while(!async.isDone) {
			// Yielding a plain value resumes the check next frame.
			yield return 5;
		}
	}

	public void Main () {	

	}

}
