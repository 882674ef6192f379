// Test helper: starts the game's scenes the way the start (example/) does, on a fresh data folder.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Prefs = PreviewLabs.PlayerPrefs;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
	public static string NewDataFolder() => Path.Combine(Path.GetTempPath(), "balls-test-" + Guid.NewGuid().ToString("N"));

	/// <summary>Empties the engine, registers the scenes and loads one, then runs a first frame.</summary>
	public static void Start(string scene = "game", string data = null, bool returning = false, int frames = 1)
	{
		Host.Reset();
		Host.Output = null;
		Host.SetDataFolder(data ?? NewDataFolder());
		if (returning)
		{
			// A player who launched before: the first launch's settings, the tutorial done.
			Prefs.SetInt("Launches", 1);
			Prefs.SetInt("AmazonBonus", 1);
			Prefs.SetFloat("Volume", 0.5f);
			Prefs.SetFloat("SensitivityMax", 5);
			Prefs.SetFloat("TiltSensitivity", 0.2f);
		}
		GameScene.Register();
		Host.LoadScene(scene);
		Host.Frames(frames);
	}

	public static T Manager<T>() where T : Component => GameObject.Find("GameManager").GetComponent<T>();

	public static void Click(float x, float y) { Host.Click(x, y); Host.Frame(); }

	/// <summary>From the main menu: Play, which opens the theme carousel.</summary>
	public static void OpenCarousel()
	{
		Host.Frames(30);
		Click(850, 40);
		Host.Frames(30);
	}

	/// <summary>From the main menu: Play, then a tap on the carousel's centre slide.</summary>
	public static void StartRound()
	{
		OpenCarousel();
		Click(480, 420);
		Host.Frame();
	}

	/// <summary>A round with the field cleared, the spawns held back and the cannon risen: its GunScript.</summary>
	public static GunScript Round(int tiltMode = 1)
	{
		Start(returning: true);
		Prefs.SetInt("TiltMode", tiltMode);
		StartRound();
		Host.Frames(60);
		Manager<GameManager>().GetSpawner().PauseSpawns(1000);
		Manager<GameManager>().GetSpawner().Shutdown();
		Host.Frames(30);
		return GameObject.Find("Gun").GetComponent<GunScript>();
	}

	public static GameObject[] Awake(string name) => Host.Objects.Where(o => o.name == name && !o.rigidbody.IsSleeping()).ToArray();

	/// <summary>Drops a ball of the running spawner straight onto the cannon.</summary>
	public static GameObject DropBallOnCannon()
	{
		var gun = GameObject.Find("Gun");
		var prefab = Manager<GameManager>().GetSpawner().objects[0].spawn.@object;
		var ball = (GameObject)UnityEngine.Object.Instantiate(prefab, gun.transform.position + new Vector3(0, 300, 0), Quaternion.identity);
		ball.transform.localScale = new Vector3(100, 100, 100);
		ball.rigidbody.velocity = new Vector3(0, -600, 0);
		return ball;
	}

	/// <summary>Runs frames until the condition holds, at most the given number.</summary>
	public static bool Until(Func<bool> condition, int frames = 600)
	{
		for (int i = 0; i < frames && !condition(); i++) Host.Frame();
		return condition();
	}

	public static bool Drawn(string content) => Host.Draws.Any(d => d.content == content && d.alpha > 0);
	public static bool Called(string prefix) => ServiceLog.Calls.Any(c => c.StartsWith(prefix));
	public static TextMesh Text(string text) => Host.Objects.Select(o => o.GetComponent<TextMesh>()).FirstOrDefault(t => t != null && t.text == text);
}
