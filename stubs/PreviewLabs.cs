// Small working replacement for the PreviewLabs.PlayerPrefs plug-in (outside code): int, float
// and string values by key, kept in a file under Application.persistentDataPath, read on first
// use and written by Flush.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace PreviewLabs
{
	public static class PlayerPrefs
	{
		const string FileName = "PlayerPrefs.txt";
		static Dictionary<string, object> values;
		static string loadedFrom;

		static string FilePath => Path.Combine(UnityEngine.Application.persistentDataPath, FileName);

		/// <summary>The store of the current data folder, read from its file the first time.</summary>
		static Dictionary<string, object> Store
		{
			get
			{
				if (values != null && loadedFrom == FilePath) return values;
				values = new Dictionary<string, object>();
				loadedFrom = FilePath;
				if (File.Exists(FilePath))
					foreach (var line in File.ReadAllLines(FilePath))
					{
						var parts = line.Split('\t');
						if (parts.Length != 3) continue;
						var key = Unescape(parts[0]);
						if (parts[1] == "int") values[key] = int.Parse(parts[2], CultureInfo.InvariantCulture);
						else if (parts[1] == "float") values[key] = float.Parse(parts[2], CultureInfo.InvariantCulture);
						else values[key] = Unescape(parts[2]);
					}
				return values;
			}
		}

		public static int GetInt(string key) => GetInt(key, 0);
		public static int GetInt(string key, int defaultValue) => Store.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		public static float GetFloat(string key) => Store.TryGetValue(key, out var v) && v is float f ? f : 0;
		public static string GetString(string key) => Store.TryGetValue(key, out var v) && v is string s ? s : "";
		public static void SetInt(string key, int value) => Store[key] = value;
		public static void SetFloat(string key, float value) => Store[key] = value;
		public static void SetString(string key, string value) => Store[key] = value;
		public static void DeleteAll() => Store.Clear();

		public static void Flush()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			File.WriteAllLines(FilePath, Store.Select(p => Escape(p.Key) + "\t" + p.Value switch
			{
				int i => "int\t" + i.ToString(CultureInfo.InvariantCulture),
				float f => "float\t" + f.ToString("R", CultureInfo.InvariantCulture),
				_ => "string\t" + Escape((string)p.Value),
			}));
		}

		static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n");
		static string Unescape(string s) => s.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\");
	}
}
