/*
 * Loads the settings JSON through the FetchService base, whose file names and cache key the
 * overrides supply, and keeps the last object that parsed. Parse swaps in the whole dictionary and
 * raises SettingsChangedEvent; the getters walk a key path through nested objects and fall back to
 * the caller's default.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Remote game settings: a JSON object whose values are read by key path, each caller giving the
/// value to use when the path is missing or does not convert.
/// </summary>
public class FetchSettings : FetchService
{
	private static FetchSettings s_Instance = null;
	private Dictionary<string, object> settings = new Dictionary<string, object>();

	/// <summary>
	/// Fired after every parse of the settings file.
	/// </summary>
	public static event Action SettingsChangedEvent;

	public static FetchSettings GetInstance {
		get { return s_Instance; }
	}

	protected override string BaseKeyString() { return "FetchSettings"; }
	protected override string RemoteFile() { return "settings.txt"; }
	protected override string LocalCacheFile() { return "settings.txt"; }
	protected override string ResourcesPath() { return "JSON/settings"; }

	/// <summary>
	/// A second copy destroys itself and returns before base.Awake, so only the first instance runs
	/// the base setup.
	/// </summary>
	protected override void Awake()
	{
		if (s_Instance != null)
		{
			Destroy(gameObject);
			return;
		}
		s_Instance = this;
		DontDestroyOnLoad(gameObject);
		base.Awake();
	}

	protected override void Parse(string contents)
	{
		Dictionary<string, object> dict = FLIP.MiniJSON.Json.Deserialize(contents) as Dictionary<string, object>;
		if (dict == null)
		{
			UtilScript.LogError("Error parsing settings file");
			return;
		}
		// A failed parse returned above, keeping the previous settings and firing no event.
		settings = dict;
		if (SettingsChangedEvent != null)
			SettingsChangedEvent();
	}

	private object Find(string[] path)
	{
		object value = settings;
		foreach (string key in path)
		{
			Dictionary<string, object> dict = value as Dictionary<string, object>;
			// A missing key or a non-object step gives null; an empty path returns the whole
			// dictionary.
			if (dict == null || !dict.TryGetValue(key, out value))
				return null;
		}
		return value;
	}

	public T GetSetting<T>(T dflt, params string[] path)
	{
		object value = Find(path);
		if (value is T)
			return (T)value;
		object converted = NumberConverter.Convert(value, typeof(T));
		// A null conversion result gives dflt.
		return converted == null ? dflt : (T)converted;
	}

	public List<T> GetListSetting<T>(List<T> dflt, params string[] path)
	{
		List<object> values = Find(path) as List<object>;
		if (values == null)
			return dflt;
		List<T> list = new List<T>();
		foreach (object value in values)
		{
			// Elements that neither are T nor convert are dropped, so the list can be shorter than
			// the array.
			object converted = value is T ? value : NumberConverter.Convert(value, typeof(T));
			if (converted != null)
				list.Add((T)converted);
		}
		return list;
	}
}
