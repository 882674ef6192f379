// The start: plays the engine's part for the game and no more. It registers the scenes, loads
// "loading", then runs the host commands read from the file named on the command line (or from
// standard input), one a line, and prints what the game logs, the service calls and, on
// `screen`, what the last frame drew. At the end of its input the application quits.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		int dataAt = Array.IndexOf(args, "--data");
		string data = dataAt >= 0 ? args[dataAt + 1] : Path.Combine(Path.GetTempPath(), "balls-" + Guid.NewGuid().ToString("N"));
		string input = args.Where((a, i) => a != "--data" && (dataAt < 0 || i != dataAt + 1)).FirstOrDefault();
		Directory.CreateDirectory(data);
		Host.SetDataFolder(data);
		Console.WriteLine("Data folder: " + data);
		GameScene.Register();
		Host.LoadScene("loading");
		var reader = input != null ? new StreamReader(input) : Console.In;
		for (string line; (line = reader.ReadLine()) != null;)
		{
			var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#")) continue;
			Console.WriteLine("> " + line.Trim());
			try { Run(words); }
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException) { Console.WriteLine("? " + e.Message); }
		}
		Host.Quit();
	}

	static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

	static void Run(string[] words)
	{
		switch (words[0])
		{
			case "frames": Host.Frames((int)Number(words[1])); break;
			case "click": Host.Click(Number(words[1]), Number(words[2])); Host.Frame(); break;
			case "touch": Host.Touch(Number(words[1]), Number(words[2])); break;
			case "release": Host.Release(); break;
			case "pad": Host.PadTouch(Number(words[1]), Number(words[2])); break;
			case "hold": Host.Hold(words[1]); break;
			case "let": Host.Let(words[1]); break;
			case "key": Host.Key(Enum.Parse<KeyCode>(words[1], true)); Host.Frame(); break;
			case "tilt": Host.Tilt(Number(words[1]), Number(words[2])); break;
			case "offline": Host.SetReachable(false); break;
			case "online": Host.SetReachable(true); break;
			case "login": Host.Login(words[1]); break;
			case "load": Application.LoadLevel(words[1]); Host.Frame(); break;
			case "screen": Screen(); break;
			default: Console.WriteLine("? unknown command " + words[0]); break;
		}
	}

	/// <summary>What the last frame drew, and the objects on screen.</summary>
	static void Screen()
	{
		Console.WriteLine($"frame {Time.frameCount}, time {Time.time:0.00}, timeScale {Time.timeScale:0.00}");
		foreach (var draw in Host.Draws.Where(d => d.alpha > 0 || d.kind == "button")) Console.WriteLine("  gui " + draw);
		var objects = Host.Objects.ToList();
		var visible = objects.Where(o => o.renderer != null && o.renderer.isVisible).ToList();
		foreach (var o in visible.Where(o => o.GetComponent<TextMesh>() != null))
		{
			var alpha = o.renderer.sharedMaterial != null ? o.renderer.sharedMaterial.color.a : 1;
			if (alpha > 0 && !string.IsNullOrEmpty(o.GetComponent<TextMesh>().text)) Console.WriteLine($"  text \"{o.GetComponent<TextMesh>().text}\" at {o.transform.position} alpha {alpha:0.00}");
		}
		foreach (var group in visible.Where(o => o.GetComponent<TextMesh>() == null).GroupBy(o => o.name))
			Console.WriteLine($"  object {group.Key} at {group.First().transform.position}" + (group.Count() > 1 ? $" and {group.Count() - 1} more" : ""));
		Console.WriteLine($"  ({objects.Count - visible.Count} more active objects off screen or undrawn)");
	}
}
