/*
 * Base class whose ShowButton and Update hooks do nothing, for subclasses to override.
 */
using UnityEngine;

[System.Serializable]
public class ButtonSystem : MonoBehaviour {

	virtual public void ShowButton(int i) { }
	
	virtual public void Update() { }

}
