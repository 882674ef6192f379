/*
 * Shows one MessageDisplay with the given font and no skin, updating and drawing it every frame.
 */
using UnityEngine;

public class Watermark : MonoBehaviour {
	
	public GameObject font;
	public MessageDisplay watermark;
	
	public void Start () {
		watermark.SetSkin(null, font, null);
		watermark.fadeIn();
	}
	
	public void Update () {
		watermark.Update();
	}
	
	public void OnGUI () {
		watermark.Draw();
	}
}
