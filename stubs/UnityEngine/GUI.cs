// Stand-in for the game engine's immediate-mode GUI: no renderer; each label, texture and
// button of a frame is recorded so the host can list it, and a button answers the host's click.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	[Serializable]
	public class GUIStyle { }

	/// <summary>One thing the GUI drew in a frame.</summary>
	public class GUIDraw
	{
		public string kind, content;
		internal object owner;
		public Rect rect;
		public float alpha;
		public override string ToString() => $"{kind} {content} {rect} alpha {alpha:0.00}";
	}

	public static class GUI
	{
		public static Color color = Color.white;
		internal static readonly List<GUIDraw> draws = new List<GUIDraw>();
		/// <summary>The host's click for this frame, and the script whose button on top is under it.</summary>
		internal static Vector2? click;
		static object target, current;

		static void Record(string kind, Rect rect, string content) => draws.Add(new GUIDraw { kind = kind, rect = rect, content = content, alpha = color.a, owner = current });

		public static void Label(Rect rect, string text) => Record("label", rect, "\"" + text + "\"");
		public static void Label(Rect rect, string text, GUIStyle style) => Label(rect, text);
		public static void Label(Rect rect, Texture image) { if (image != null) Record("label", rect, image.name); }
		public static void Label(Rect rect, Texture image, GUIStyle style) => Label(rect, image);
		public static void DrawTexture(Rect rect, Texture image) { if (image != null) Record("texture", rect, image.name); }
		public static bool Button(Rect rect, Texture image) => Button(rect, image, null);
		/// <summary>True in the frame of the host's click when it falls inside and this script's buttons
		/// are on top there; within a script, the first button under the click takes it.</summary>
		public static bool Button(Rect rect, Texture image, GUIStyle style)
		{
			Record("button", rect, image != null ? image.name : "");
			if (click is Vector2 p && current == target && rect.Contains(p)) { click = null; return true; }
			return false;
		}

		internal static void BeginFrame() { draws.Clear(); color = Color.white; }
		internal static void BeginScript(object script) { current = script; GUILayout.cursorY = 0; }

		/// <summary>A click in the next frame: the script on top under it is the one that drew last there.</summary>
		internal static void Aim(Vector2 p)
		{
			click = p;
			target = draws.LastOrDefault(d => d.kind == "button" && d.rect.Contains(p))?.owner;
		}
	}

	public static class GUILayout
	{
		internal static float cursorY;
		/// <summary>Lays buttons out top to bottom at their texture size.</summary>
		public static bool Button(Texture image, GUIStyle style)
		{
			var rect = new Rect(0, cursorY, image != null ? image.width : 100, image != null ? image.height : 20);
			cursorY += rect.height;
			return GUI.Button(rect, image, style);
		}
	}
}
