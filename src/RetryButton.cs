/// <summary>
/// Draws a texture button on every GUI pass and, on its first click, loads the "game" level.
/// </summary>
[System.Serializable]
public class RetryButton : UnityEngine.MonoBehaviour
{
	public UnityEngine.Texture ButtonTexture;
	
	public UnityEngine.GUIStyle skin;
	
	public UnityEngine.Rect Position;

	bool LoadingLevel;

	public virtual void Start()
	{
	}

	public virtual void OnGUI()
	{
		if (UnityEngine.GUILayout.Button(this.ButtonTexture, this.skin) && !this.LoadingLevel)
		{
			// The flag stays set, so later clicks while the load is pending start no second load.
			this.LoadingLevel = true;
			UnityEngine.Application.LoadLevel("game");
		}
	}

	public virtual void Main()
	{
	}
}
