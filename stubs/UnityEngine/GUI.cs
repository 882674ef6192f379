// Stand-in for the game engine's immediate-mode GUI: no renderer; each label, texture and
// button of a frame is recorded so the host can list it, and a button answers the host's click.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public class GUIStyle { }

	/// <summary>One thing the GUI drew in a frame.</summary>
	public class GUIDraw
	{
		public string kind, content;
		public Rect rect;
		public float alpha;
		public override string ToString() => $"{kind} {content} {rect} alpha {alpha:0.00}";
	}

	public static class GUI
	{
		public static Color color = Color.white;
		internal static readonly List<GUIDraw> draws = new List<GUIDraw>();
		internal static Vector2? click;

		static void Record(string kind, Rect rect, string content) => draws.Add(new GUIDraw { kind = kind, rect = rect, content = content, alpha = color.a });

		public static void Label(Rect rect, string text) => Record("label", rect, "\"" + text + "\"");
		public static void Label(Rect rect, string text, GUIStyle style) => Label(rect, text);
		public static void Label(Rect rect, Texture image) { if (image != null) Record("label", rect, image.name); }
		public static void Label(Rect rect, Texture image, GUIStyle style) => Label(rect, image);
		public static void DrawTexture(Rect rect, Texture image) { if (image != null) Record("texture", rect, image.name); }
		public static bool Button(Rect rect, Texture image) => Button(rect, image, null);
		public static bool Button(Rect rect, Texture image, GUIStyle style)
		{
			Record("button", rect, image != null ? image.name : "");
			// The first button drawn under the click takes it, as the engine's event handling does.
			if (click is Vector2 p && rect.Contains(p)) { click = null; return true; }
			return false;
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
