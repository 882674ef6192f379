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
		internal int script;
		public Rect rect;
		public float alpha;
		public override string ToString() => $"{kind} {content} {rect} alpha {alpha:0.00}";
	}

	public static class GUI
	{
		public static Color color = Color.white;
		internal static readonly List<GUIDraw> draws = new List<GUIDraw>();
		internal static Vector2? click;
		/// <summary>The button (by its order in the frame) that the last frame's click landed on.</summary>
		internal static int pressed = -1;
		static int buttons;

		static int script;
		static void Record(string kind, Rect rect, string content) => draws.Add(new GUIDraw { kind = kind, rect = rect, content = content, alpha = color.a, script = script });

		public static void Label(Rect rect, string text) => Record("label", rect, "\"" + text + "\"");
		public static void Label(Rect rect, string text, GUIStyle style) => Label(rect, text);
		public static void Label(Rect rect, Texture image) { if (image != null) Record("label", rect, image.name); }
		public static void Label(Rect rect, Texture image, GUIStyle style) => Label(rect, image);
		public static void DrawTexture(Rect rect, Texture image) { if (image != null) Record("texture", rect, image.name); }
		public static bool Button(Rect rect, Texture image) => Button(rect, image, null);
		/// <summary>True in the frame after a click that landed on it: of the buttons under the click,
		/// the first one of the script that drew last, the one on top.</summary>
		public static bool Button(Rect rect, Texture image, GUIStyle style)
		{
			Record("button", rect, image != null ? image.name : "");
			return buttons++ == pressed;
		}

		internal static void BeginFrame() { draws.Clear(); color = Color.white; buttons = 0; }
		internal static void BeginScript() { script++; GUILayout.cursorY = 0; }

		internal static void EndFrame()
		{
			var hit = click is Vector2 p ? draws.Where(d => d.kind == "button").Select((d, i) => (d, i)).Where(b => b.d.rect.Contains(p))
				.OrderByDescending(b => b.d.script).ThenBy(b => b.i).FirstOrDefault() : default;
			pressed = hit.d != null ? hit.i : -1;
			click = null;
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
