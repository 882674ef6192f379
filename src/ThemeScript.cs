/*
 * Exposes a Theme's settings as a component on a GameObject.
 */
using UnityEngine;

public class ThemeScript : MonoBehaviour {
	public Theme theme;
}
