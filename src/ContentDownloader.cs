/*
 * Downloads updated content files listed in a remote index, and keeps a local copy of them plus a
 * local index of what is installed. CheckForNewContent fetches index.txt for this bucket, platform
 * and app version into a temp folder. OnIndexDownloaded parses it, compares versions with the
 * saved index, deletes files whose hash is "-" and starts the FetchItems coroutine on the
 * DownloadService component for the rest. Each item downloads in turn and is moved into the
 * content folder when its SHA-1 matches; then the index is rewritten and NewContent is raised.
 * Index handlers are removed from the shared service before the item handlers are added.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using FLU;

public class ContentDownloader : IDisposable
{
	private const string baseURL = "https://s3.amazonaws.com/";
	private const string contentDirName = "Content";
	private const string tempDirName = "ContentTmp";
	private const string indexFileName = "index.txt";

	public delegate void DownloadingHandler(float progress);
	public event DownloadingHandler Downloading;

	public delegate void NewContentHandler();
	public event NewContentHandler NewContent;

	public delegate void NoNewContentHandler();
	public event NoNewContentHandler NoNewContent;

	public delegate void FailedHandler(string error);
	public event FailedHandler Failed;

	private string bucket;
	private DownloadService downloadService;
	/// <summary>
	/// Installed items keyed by file name, loaded from the persistent index when the remote index
	/// arrives, updated for each verified download and written back by writeIndex.
	/// </summary>
	private Dictionary<string, ContentItem> currentItems;
	/// <summary>
	/// The item FetchItems is downloading now; the item callbacks read it to know which file a
	/// result belongs to.
	/// </summary>
	private ContentItem currentFetch;

	/// <summary>
	/// Adds a DownloadService to the given GameObject and keeps it alive between downloads, so one
	/// service handles the index and every item until Dispose destroys it.
	/// </summary>
	public ContentDownloader(GameObject go, string bucket)
	{
		this.bucket = bucket;
		this.downloadService = go.AddComponent<DownloadService>();
		this.downloadService.destroyWhenFinished = false;
	}

	public void CheckForNewContent()
	{
		// Downloads land in ContentTmp first; FetchItems deletes the folder after all items are
		// attempted.
		string tmpPath = Application.persistentDataPath + "/" + tempDirName;
		if (!Directory.Exists(tmpPath)) {
			Directory.CreateDirectory(tmpPath);
		}

		string url = GetItemURL(indexFileName);
		if (url != null) {
			// Index-phase handlers; whichever of OnIndexDownloadFailed or OnIndexDownloaded runs
			// removes both of them.
			this.downloadService.Failed += new Service.FailedHandler(this.OnIndexDownloadFailed);
			this.downloadService.Downloaded += new DownloadService.DownloadedHandler(this.OnIndexDownloaded);
			this.downloadService.download(url, tmpPath + "/" + indexFileName);
		} else {
			UtilScript.Log("Platform " + Application.platform.ToString() + " not supported for content downloading");
			this.OnNoNewContent();
		}
	}

	/// <summary>
	/// Removing the saved index and the content folder makes the next check treat every listed item
	/// as new, because an empty currentItems is used when no index file exists.
	/// </summary>
	public void Reset()
	{
		string indexPath = Application.persistentDataPath + "/" + indexFileName;
		if (File.Exists(indexPath)) {
			File.Delete(indexPath);
		}

		string contentPath = GetContentPath();
		if (Directory.Exists(contentPath)) {
			Directory.Delete(contentPath, true);
		}
	}

	public static string GetContentPath()
	{
		return Application.persistentDataPath + "/" + contentDirName;
	}

	public void Dispose()
	{
		GameObject.Destroy(this.downloadService);
		this.downloadService = null;
	}
	
	/// <summary>
	/// Builds base/bucket/platform/appVersion, then appends each slash-separated segment of
	/// fileName escaped on its own, so the slashes stay as path separators.
	/// </summary>
	private string GetItemURL(string fileName)
	{
		string[] parts = fileName.Split(new char[] { '/' } );
		StringBuilder url = new StringBuilder();
		url.Append(baseURL);
		url.Append(bucket);
		url.Append("/");
		url.Append(GetPlatformName());
		url.Append("/");
		url.Append(Platform.getAppVersion());
		
		for (int i = 0; i < parts.Length; i++) {
			url.Append("/");
			url.Append(WWW.EscapeURL(parts[i]));
		}
		
		UtilScript.Log("DLC url: " + url);
		return url.ToString();
	}

	/// <summary>
	/// Maps the runtime to the platform folder in the URL; both editors share "Editor" and any
	/// other runtime gets "Standalone".
	/// </summary>
	public static string GetPlatformName()
	{
		switch (Application.platform) {
		case RuntimePlatform.Android:
			return "Android";
		case RuntimePlatform.IPhonePlayer:
			return "iOS";
		case RuntimePlatform.OSXEditor:
			return "Editor";
		case RuntimePlatform.WindowsEditor:
			return "Editor";
		default:
			return "Standalone";
		}
	}

	private void OnIndexDownloadFailed(string error)
	{
		UtilScript.Log("Index download failed: " + error);
		this.downloadService.Failed -= new Service.FailedHandler(this.OnIndexDownloadFailed);
		this.downloadService.Downloaded -= new DownloadService.DownloadedHandler(this.OnIndexDownloaded);
		OnFailed(error);
	}

	private void OnIndexDownloaded(string path)
	{
		this.downloadService.Failed -= new Service.FailedHandler(this.OnIndexDownloadFailed);
		this.downloadService.Downloaded -= new DownloadService.DownloadedHandler(this.OnIndexDownloaded);
				
		// A malformed remote index fails the whole check before the local index is read.
		Dictionary<string, ContentItem> newItems = LoadItems(path);
		if (newItems == null) {
			OnFailed("Invalid content index");
			return;
		}
		
		// The installed index sits directly under persistentDataPath, apart from the new one saved
		// in the temp folder.
		string currentItemsPath = Application.persistentDataPath + "/index.txt";
		if (File.Exists(currentItemsPath)) {
			currentItems = LoadItems(currentItemsPath);
		} else {
			currentItems = new Dictionary<string, ContentItem>();
		}
		
		List<ContentItem> downloadList = BuildDownloadList(newItems);
		if (downloadList.Count > 0) {
			this.downloadService.StartCoroutine(this.FetchItems(downloadList));
		} else {
			OnNoNewContent();
		}
	}

	/// <summary>
	/// Parses one item per non-blank line: the last whitespace token is an integer version, the one
	/// before it the hash, and any earlier tokens are rejoined with spaces as the file name.
	/// "maps/big level.dat abc123 3" gives file "maps/big level.dat", hash "abc123", version 3.
	/// Fewer than three tokens or a non-integer version returns null, and a repeated file name
	/// makes Dictionary.Add throw.
	/// </summary>
	private static Dictionary<string, ContentItem> LoadItems(string path)
	{
		UtilScript.Log("Loading index from " + path);
		Dictionary<string, ContentItem> items = new Dictionary<string, ContentItem>();
		
		StreamReader reader = new StreamReader(path);
		string line;
		while ((line = reader.ReadLine()) != null) {
			line = line.Trim();
			if (line.Length == 0) {
				continue;
			}
			
			string[] parts = line.Split();
			if (parts.Length < 3) {
				reader.Close();
				return null;
			}
			ContentItem item = new ContentItem();
			item.fileName = parts[0];
			for (int i = 1; i < parts.Length - 2; i++) {
				item.fileName += " " + parts[i];
			}
			item.hash = parts[parts.Length - 2];
			try {
				item.version = Convert.ToInt32(parts[parts.Length - 1]);
			} catch (FormatException) {
				reader.Close();
				return null;
			}
			items.Add(item.fileName, item);
		}
		reader.Close();
		
		return items;
	}
	
	/// <summary>
	/// Picks items missing locally or listed with a higher version than the installed one; equal or
	/// lower versions are skipped. A picked item whose hash is "-" marks a deletion: its content
	/// file is removed here, it is not downloaded, and currentItems is left unchanged.
	/// </summary>
	private List<ContentItem> BuildDownloadList(Dictionary<string, ContentItem> newItems)
	{
		List<ContentItem> downloadList = new List<ContentItem>();
		foreach (KeyValuePair<string, ContentItem> kv in newItems) {
			ContentItem newItem = kv.Value;
			ContentItem currentItem;
			bool have = currentItems.TryGetValue(newItem.fileName, out currentItem);
			bool download = !have || currentItem.version < newItem.version;
			
			if (download) {
				if (newItem.hash.Equals("-")) {
					UtilScript.Log(newItem.fileName + " was deleted");
					string path = GetContentPath() + "/" + newItem.fileName;
					if (File.Exists(path)) {
						File.Delete(path);
					}
				} else {
					UtilScript.Log("Found new version (" + newItem.version + ") of " + newItem.fileName);
					downloadList.Add(newItem);	
				}
			}
		}
		return downloadList;
	}

	/// <summary>
	/// Runs as a coroutine on the DownloadService component and downloads items one at a time,
	/// polling each download every frame. Progress is (finished items + current item's progress) /
	/// count, so with 4 items and the second at 0.5, Downloading gets 0.375. Downloading is raised
	/// without a null check, so a subscriber must be attached before this runs.
	/// </summary>
	private IEnumerator FetchItems(List<ContentItem> list)
	{
		int count = list.Count;
		int current = 0;
		UtilScript.Log("Downloading " + count + " content files");
		
		this.downloadService.Failed += new Service.FailedHandler(this.OnItemDownloadFailed);
		this.downloadService.Downloaded += new DownloadService.DownloadedHandler(this.OnItemDownloaded);
		
		this.Downloading(0.0f);
		foreach (ContentItem item in list) {
			this.currentFetch = item;
			// Mirrors the item's relative folders under the temp folder, creating them as needed.
			string path = Application.persistentDataPath + "/" + tempDirName + "/" + item.fileName;
			string dir = Path.GetDirectoryName(path);
			if (!Directory.Exists(dir)) {
				Directory.CreateDirectory(dir);
			}
			this.downloadService.download(GetItemURL(item.fileName), path);
			while (this.downloadService.IsRunning()) {
				this.Downloading((current + this.downloadService.progress) / count);
				yield return 0;
			}
			++current;
		}
		this.Downloading(1.0f);

		this.downloadService.Failed -= new Service.FailedHandler(this.OnItemDownloadFailed);
		this.downloadService.Downloaded -= new DownloadService.DownloadedHandler(this.OnItemDownloaded);
		
		// Reached after every item has been attempted; the index written next holds the previously
		// installed items plus those verified in this run.
		Directory.Delete(Application.persistentDataPath + "/" + tempDirName, true);
		writeIndex();
		OnNewContent();
	}

	private void OnItemDownloadFailed(string error)
	{
		UtilScript.Log(currentFetch.fileName + " download failed: " + error);
		this.currentFetch = null;
	}

	/// <summary>
	/// Moves the file into the content folder only when its SHA-1 hex matches the index hash. On a
	/// mismatch the item is not recorded in currentItems, so a later check sees it as new again.
	/// </summary>
	private void OnItemDownloaded(string path)
	{
		string hash = ComputeHash(path);
		if (hash.Equals(this.currentFetch.hash)) {
			string contentPath = GetContentPath() + "/" + this.currentFetch.fileName;
			string dir = Path.GetDirectoryName(contentPath);
			if (!Directory.Exists(dir)) {
				Directory.CreateDirectory(dir);
			}
			// File.Move throws if the target exists, so an older copy is deleted first.
			if (File.Exists(contentPath)) {
				File.Delete(contentPath);	
			}
			File.Move(path, contentPath);
			currentItems[this.currentFetch.fileName] = this.currentFetch;
			UtilScript.Log(this.currentFetch.fileName + " downloaded successfully");
		} else {
			UtilScript.Log("Hash mismatch for " + this.currentFetch.fileName + ", file hash is " + hash + ", should be " + currentFetch.hash);
		}
	}
	
	private string ComputeHash(string path)
	{
		SHA1 sha = new SHA1Managed();
		FileStream reader = new FileStream(path, FileMode.Open);
		byte[] hash = sha.ComputeHash(reader);
		reader.Close();	
		return ToHexString(hash);
	}

	/// <summary>
	/// Writes two lowercase hex digits per byte, and the hash comparison is case-sensitive, so
	/// index hashes must be lowercase.
	/// </summary>
	private string ToHexString(byte[] data)
	{
		StringBuilder sb = new StringBuilder(data.Length * 2);
		for (int i = 0; i < data.Length; i++) {
			sb.AppendFormat("{0:x2}", data[i]);
		}
		return sb.ToString();
	}

	/// <summary>
	/// Writes one line per installed item in the name, hash, version layout that LoadItems reads
	/// back.
	/// </summary>
	private void writeIndex()
	{
		string indexFile = Application.persistentDataPath + "/" + indexFileName;
		StreamWriter writer = new StreamWriter(indexFile);
		foreach (KeyValuePair<string, ContentItem> kv in this.currentItems) {
			writer.WriteLine(kv.Value.fileName + " " + kv.Value.hash + " " + kv.Value.version);
		}
		writer.Close();
	}
	
	private void OnNewContent()
	{
		UtilScript.Log("New content downloaded!");
		if (this.NewContent != null) {
			this.NewContent();
		}
	}
	
	private void OnNoNewContent()
	{
		UtilScript.Log("No new content available");
		if (this.NoNewContent != null) {
			this.NoNewContent();
		}
	}
	
	private void OnFailed(string error)
	{
		UtilScript.Log("Content downloading failed: " + error);
		if (this.Failed != null) {
			this.Failed(error);
		}
	}

	/// <summary>
	/// One index entry; version decides whether an update is needed, and hash is either a SHA-1 hex
	/// string or "-" for a deleted file.
	/// </summary>
	private class ContentItem
	{
		public string fileName;
		public string hash;
		public int version;
	}

}
