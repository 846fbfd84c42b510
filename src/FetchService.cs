using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Base of the remote config files. Start parses the cached copy (or, without one, the copy bundled
/// in Resources), then downloads the file from the config server, caches it and parses it again.
/// The server's ETag is kept under BaseKeyString so an unchanged file is not downloaded again.
/// </summary>
public abstract class FetchService : MonoBehaviour
{
	/// <summary>
	/// Root of the config server (set by the player from its command line); files are read from
	/// ConfigUrl/config/RemoteFile(). Empty means nothing is downloaded.
	/// </summary>
	public static string ConfigUrl;

	protected abstract string BaseKeyString();
	protected abstract string RemoteFile();
	protected abstract string LocalCacheFile();
	protected abstract string ResourcesPath();
	protected abstract void Parse(string contents);

	protected virtual void Awake()
	{
	}

	protected virtual void Start()
	{
		string contents = ReadCachedContents();
		if (contents == null)
		{
			TextAsset bundled = Resources.Load(ResourcesPath(), typeof(TextAsset)) as TextAsset;
			if (bundled != null)
				contents = bundled.text;
		}
		if (contents != null)
			Parse(contents);
		StartCoroutine(Download());
	}

	private string CachePath()
	{
		return Path.Combine(Application.persistentDataPath, LocalCacheFile());
	}

	protected string ReadCachedContents()
	{
		string path = CachePath();
		if (!File.Exists(path))
			return null;
		return File.ReadAllText(path);
	}

	private IEnumerator Download()
	{
		if (string.IsNullOrEmpty(ConfigUrl))
			yield break;
		string etagKey = BaseKeyString() + ".ETag";
		Dictionary<string, string> headers = new Dictionary<string, string>();
		if (File.Exists(CachePath()) && KeychainPrefs.HasKey(etagKey))
			headers["If-None-Match"] = KeychainPrefs.GetString(etagKey);
		WWW www = new WWW(ConfigUrl + "/config/" + RemoteFile(), null, headers);
		yield return www;
		// A 304 (unchanged) arrives as an error too; the cached copy parsed in Start stays.
		if (!string.IsNullOrEmpty(www.error) || string.IsNullOrEmpty(www.text))
		{
			UtilScript.Log(BaseKeyString() + ": " + RemoteFile() + " not downloaded (" + www.error + ")");
			yield break;
		}
		File.WriteAllText(CachePath(), www.text);
		string etag;
		if (www.responseHeaders.TryGetValue("ETAG", out etag))
			KeychainPrefs.SetString(etagKey, etag);
		else
			KeychainPrefs.DeleteKey(etagKey);
		Parse(www.text);
	}
}
