// Stand-in for Unity's PlayerPrefs: one JSON file under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_Values;
		static bool s_Dirty;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_Values != null) return s_Values;
				s_Values = new Dictionary<string, object>();
				if (File.Exists(FilePath))
				{
					using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
					{
						foreach (JsonProperty p in doc.RootElement.EnumerateObject())
						{
							JsonElement v = p.Value.GetProperty("v");
							switch (p.Value.GetProperty("t").GetString())
							{
								case "i": s_Values[p.Name] = v.GetInt32(); break;
								case "f": s_Values[p.Name] = v.GetSingle(); break;
								default: s_Values[p.Name] = v.GetString(); break;
							}
						}
					}
				}
				return s_Values;
			}
		}

		static void Set(string key, object value)
		{
			Values[key] = value;
			s_Dirty = true;
		}

		static T Get<T>(string key, T defaultValue)
		{
			return Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue;
		}

		public static void SetInt(string key, int value) { Set(key, value); }
		public static int GetInt(string key) { return Get(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static float GetFloat(string key) { return Get(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static string GetString(string key) { return Get(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static void DeleteKey(string key)
		{
			if (Values.Remove(key)) s_Dirty = true;
		}

		public static void DeleteAll()
		{
			Values.Clear();
			s_Dirty = true;
		}

		public static void Save()
		{
			s_Dirty = true;
			Flush();
		}

		internal static void Flush()
		{
			if (!s_Dirty) return;
			s_Dirty = false;
			var data = new Dictionary<string, object>();
			foreach (KeyValuePair<string, object> p in Values)
			{
				string t = p.Value is int ? "i" : p.Value is float ? "f" : "s";
				data[p.Key] = new Dictionary<string, object> { { "t", t }, { "v", p.Value } };
			}
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(data));
		}
	}
}
