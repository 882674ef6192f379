using UnityEngine;

public class VisibleKillFlag : MonoBehaviour {
	public bool wasOnScreen = false;
	private Renderer thisRenderer;
	// Use this for initialization
	public void Awake(){
		thisRenderer = renderer;
	}
	
	// Update is called once per frame
	public void Update () {
		// An object that has never been on screen is kept alive; it is hidden only after it has
		// been seen and then leaves the view.
		if(!wasOnScreen){
			if(thisRenderer.isVisible)
				wasOnScreen = true;
			return;
		}
		if(!thisRenderer.isVisible)
			gameObject.active = false;
	}
}
