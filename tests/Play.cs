// Test helper: starts the game's scenes the way the start (example/) does, on a fresh data folder.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
	public static string NewDataFolder() => Path.Combine(Path.GetTempPath(), "balls-test-" + Guid.NewGuid().ToString("N"));

	/// <summary>Empties the engine, registers the scenes and loads one, then runs a first frame.</summary>
	public static void Start(string scene = "game", string data = null)
	{
		Host.Reset();
		Host.Output = null;
		Host.SetDataFolder(data ?? NewDataFolder());
		GameScene.Register();
		Host.LoadScene(scene);
		Host.Frame();
	}

	public static T Manager<T>() where T : Component => GameObject.Find("GameManager").GetComponent<T>();

	public static void Click(float x, float y) { Host.Click(x, y); Host.Frame(); }
}
