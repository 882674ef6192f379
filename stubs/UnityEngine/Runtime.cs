// Stand-in for the game engine's runtime services: time, screen, input, application and scene
// loading, resources, logging, its own preference store and the coroutine yield types.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum KeyCode { None, Escape, Pause, Space, Return, Menu }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum RuntimePlatform { Android, IPhonePlayer, OSXEditor, WindowsEditor }
	public enum ScreenOrientation { Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight }

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float timeScale = 1;
		public static float fixedDeltaTime = 0.02f;
		public static float time { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
	}

	public static class Screen
	{
		/// <summary>
		/// The size is fixed at 960 by 640 until SetResolution, which ignores its fullscreen flag;
		/// Unity reports the actual screen or window size.
		/// </summary>
		public static int width { get; private set; } = 960;
		public static int height { get; private set; } = 640;
		public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
		public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
	}

	public struct Touch
	{
		public Vector2 position;
	}

	public static class Input
	{
		internal static readonly HashSet<string> held = new HashSet<string>(), down = new HashSet<string>();
		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		internal static bool mouseHeld;
		public static Touch[] touches { get; internal set; } = new Touch[0];
		public static int touchCount => touches.Length;
		public static Vector3 mousePosition { get; internal set; }
		public static Vector3 acceleration { get; internal set; }
		public static bool GetButton(string name) => held.Contains(name);
		public static bool GetButtonDown(string name) => down.Contains(name);
		public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
		/// <summary>
		/// Only button 0 can read as held here; Unity also reports the right and middle buttons, 1
		/// and 2.
		/// </summary>
		public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
	}

	/// <summary>The secondary touch pad of some devices, touched by the host.</summary>
	public static class AndroidInput
	{
		internal static Touch[] secondary = new Touch[0];
		public static bool secondaryTouchEnabled => secondary.Length > 0;
		public static int touchCountSecondary => secondary.Length;
		public static int secondaryTouchWidth => 1000;
		public static Touch GetSecondaryTouch(int index) => secondary[index];
	}

	public class YieldInstruction { }

	public class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class Coroutine : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	public class AssetBundle : Object
	{
		/// <summary>
		/// This always gives null here; Unity returns the named asset when the bundle holds it.
		/// </summary>
		public Object Load(string name) => null;
	}

	/// <summary>A download; this host has no network, so it is done at once and holds nothing.</summary>
	public class WWW : YieldInstruction
	{
		public WWW(string url) { Debug.Log("WWW " + url); }
		public bool isDone => true;
		public AssetBundle assetBundle => null;
	}

	public static class Application
	{
		public static bool isWebPlayer => false;
		/// <summary>
		/// This is always Android here; Unity reports the platform the game actually runs on.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.Android;
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static string persistentDataPath = System.IO.Path.GetTempPath();
		public static readonly List<string> openedUrls = new List<string>();
		public static void OpenURL(string url) { openedUrls.Add(url); Debug.Log("OpenURL " + url); }
		public static void LoadLevel(string name) => Engine.RequestLoad(name, new AsyncOperation(), false);
		public static AsyncOperation LoadLevelAsync(string name) { var op = new AsyncOperation(); Engine.RequestLoad(name, op, true); return op; }
		public static float GetStreamProgressForLevel(string name) => Engine.scenes.ContainsKey(name) ? 1 : 0;
	}

	public static class Resources
	{
		public static Object[] LoadAll(string path, Type type) =>
			Engine.resources.Where(r => r.Key == path && type.IsInstanceOfType(r.Value)).Select(r => r.Value).ToArray();
	}

	public static class Debug
	{
		public static void Log(object message) => Host.Print(message?.ToString());
	}

	/// <summary>The engine's own preference store, kept in memory.</summary>
	public static class PlayerPrefs
	{
		internal static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
		public static int GetInt(string key) => ints.TryGetValue(key, out var v) ? v : 0;
		public static void SetInt(string key, int value) => ints[key] = value;
	}
}
