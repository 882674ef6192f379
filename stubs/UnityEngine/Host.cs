// The host's controls over the engine stand-in, in one place: what the start (example/) and
// the tests use to register scenes and prefabs, run frames, feed input and read what was drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Host
	{
		/// <summary>Where log lines go; the console unless the host says otherwise.</summary>
		public static Action<string> Output = Console.WriteLine;
		public static readonly List<string> Errors = new List<string>();

		internal static void Print(string line) => Output?.Invoke(line);
		internal static void Fail(MonoBehaviour m, string message, Exception e)
		{
			var line = $"Exception in {m?.GetType().Name}.{message}: {e}";
			Errors.Add(line);
			Print(line);
		}

		/// <summary>Empties the engine: scene, registrations, time, input, stores and services.</summary>
		public static void Reset()
		{
			Engine.Reset();
			Errors.Clear();
			Time.timeScale = 1; Time.fixedDeltaTime = 0.02f; Time.time = 0; Time.frameCount = 0; Time.realtimeSinceStartup = 0;
			Release(); Input.held.Clear(); Input.down.Clear(); Input.keysDown.Clear();
			Input.acceleration = Vector3.zero; Input.mousePosition = Vector3.zero; Input.mouseHeld = false;
			GUI.click = null; GUI.draws.Clear();
			Physics.Reset();
			PlayerPrefs.ints.Clear();
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			Application.openedUrls.Clear();
			Random.seed = 1;
			ServiceLog.Reset();
		}

		public static void RegisterScene(string name, Action build) => Engine.scenes[name] = build;
		public static void RegisterResource(string path, GameObject prefab) => Engine.resources.Add(new KeyValuePair<string, Object>(path, prefab));
		/// <summary>An asset: out of the scene, never sent messages; its clones live in the scene.</summary>
		public static GameObject MakePrefab(string name) => new GameObject(name, true);
		public static void LoadScene(string name) => Engine.LoadScene(name);

		public static void Frame()
		{
			Engine.Frame();
			GUI.click = null;
			Input.down.Clear(); Input.keysDown.Clear(); Input.mouseHeld = false;
		}
		public static void Frames(int count) { for (int i = 0; i < count; i++) Frame(); }

		public static void Touch(float x, float y) => Input.touches = new[] { new Touch { position = new Vector2(x, y) } };
		public static void Release() { Input.touches = new Touch[0]; AndroidInput.secondary = new Touch[0]; }
		/// <summary>A touch on the secondary pad (1000 wide), held until Release.</summary>
		public static void PadTouch(float x, float y) => AndroidInput.secondary = new[] { new Touch { position = new Vector2(x, y) } };
		public static void Hold(string button) { if (Input.held.Add(button)) Input.down.Add(button); }
		public static void Let(string button) => Input.held.Remove(button);
		public static void Key(KeyCode key) => Input.keysDown.Add(key);
		/// <summary>A tap at a GUI point (y down) in the next frame: the mouse is down there, and the
		/// button on top there fires.</summary>
		public static void Click(float x, float y)
		{
			GUI.Aim(new Vector2(x, y));
			Input.mousePosition = new Vector3(x, Screen.height - y, 0);
			Input.mouseHeld = true;
		}
		public static void Tilt(float x, float y) => Input.acceleration = new Vector3(x, y, 0);
		public static void SetReachable(bool online) =>
			Application.internetReachability = online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
		public static void SetDataFolder(string folder) => Application.persistentDataPath = folder;
		public static void Quit() => Engine.Broadcast("OnApplicationQuit");
		public static void Pause(bool paused) => Engine.Broadcast("OnApplicationPause", paused);

		/// <summary>Logs a user in to a service stand-in: twitter, facebook, gamecenter or openfeint.</summary>
		public static void Login(string service)
		{
			switch (service.ToLowerInvariant())
			{
				case "twitter": TwitterAndroid.loggedIn = true; break;
				case "facebook": FacebookAndroid.sessionValid = true; break;
				case "gamecenter": GameCenterBinding.authenticated = true; break;
				case "openfeint": OpenFeintFacade.GetInstance().loggedIn = true; break;
				default: throw new ArgumentException("Unknown service " + service);
			}
		}

		/// <summary>What the GUI drew in the last frame.</summary>
		public static IReadOnlyList<GUIDraw> Draws => GUI.draws;
		/// <summary>The active objects of the scene, in creation order.</summary>
		public static IEnumerable<GameObject> Objects => Engine.objects.Where(o => o.activeInHierarchy).ToList();
	}
}
