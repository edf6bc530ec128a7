// Stand-in for the Unity engine's PlayerPrefs: kept in a file under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, string> _values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		internal static void Reload()
		{
			_values = null;
		}

		static Dictionary<string, string> Values
		{
			get
			{
				if (_values == null)
					_values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
				return _values;
			}
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static string GetString(string key)
		{
			string v;
			return Values.TryGetValue(key, out v) ? v : "";
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value;
			Directory.CreateDirectory(Application.persistentDataPath);
			// Writes the file on every set, unlike Unity, which holds changes until
			// PlayerPrefs.Save or quitting.
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
		}
	}
}
