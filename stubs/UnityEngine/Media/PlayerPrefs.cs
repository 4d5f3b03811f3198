// Stand-in for the Unity engine: PlayerPrefs (int, float and string values kept as JSON in PlayerPrefs.json under Application.persistentDataPath).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private class Store
		{
			public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
		}

		private static Store store;
		private static string filePath;

		// Read on first use.
		private static Store Prefs
		{
			get
			{
				if (store == null)
				{
					filePath = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
					store = File.Exists(filePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(filePath)) : new Store();
				}
				return store;
			}
		}

		// Stand-in only: forgets the copy in memory, so the next use reads the file again.
		public static void Reload()
		{
			store = null;
		}

		public static void Save()
		{
			Store prefs = Prefs;
			Directory.CreateDirectory(Path.GetDirectoryName(filePath));
			File.WriteAllText(filePath, JsonSerializer.Serialize(prefs));
		}

		// A key holds one value of one type; setting it drops any value of another type. Every change is saved.
		private static void Remove(string key)
		{
			Prefs.Ints.Remove(key);
			Prefs.Floats.Remove(key);
			Prefs.Strings.Remove(key);
		}

		public static void SetInt(string key, int value)
		{
			Remove(key);
			Prefs.Ints[key] = value;
			Save();
		}

		public static void SetFloat(string key, float value)
		{
			Remove(key);
			Prefs.Floats[key] = value;
			Save();
		}

		public static void SetString(string key, string value)
		{
			Remove(key);
			Prefs.Strings[key] = value ?? string.Empty;
			Save();
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			int value;
			return Prefs.Ints.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			float value;
			return Prefs.Floats.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			string value;
			return Prefs.Strings.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static bool HasKey(string key)
		{
			return Prefs.Ints.ContainsKey(key) || Prefs.Floats.ContainsKey(key) || Prefs.Strings.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			Remove(key);
			Save();
		}

		public static void DeleteAll()
		{
			Prefs.Ints.Clear();
			Prefs.Floats.Clear();
			Prefs.Strings.Clear();
			Save();
		}
	}
}
