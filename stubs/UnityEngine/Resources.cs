// Stand-in for Unity's Resources: text files, prefab and asset descriptions under the repo's Resources/ folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Maps a Resources path to a file under Root by dropping its extension, with .prefab.json and
	/// .asset.json each removed whole. Text files load as TextAsset bytes, and prefab and asset
	/// files go through PrefabReader. Each file is read once and cached by its file path, and that
	/// cache is also what FindObjectsOfTypeAll reports as loaded assets.
	/// </summary>
	public class TextAsset : Object
	{
		internal byte[] m_Bytes = new byte[0];
		public string text { get { return System.Text.Encoding.UTF8.GetString(m_Bytes); } }
		public byte[] bytes { get { return m_Bytes; } }
		public override string ToString() { return text; }
	}

	/// The art types: with no file they load as a blank placeholder named after the path.
	public static class Resources
	{
		/// The folder the assets are read from; the host points it at the repo's Resources/.
		public static string Root = "Resources";

		static readonly string[] TextExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml" };
		static readonly Type[] ArtTypes = { typeof(AudioClip), typeof(Texture2D), typeof(Texture), typeof(Material), typeof(AnimationClip), typeof(Mesh), typeof(Font) };
		static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();
		static readonly Dictionary<string, Object> s_Placeholders = new Dictionary<string, Object>();

		/// Resource path (no extension) of a file, or null if it is not an asset.
		static string KeyOf(string file)
		{
			string rel = Path.GetRelativePath(Root, file).Replace('\\', '/');
			if (rel.EndsWith(".prefab.json")) return rel.Substring(0, rel.Length - 12);
			if (rel.EndsWith(".asset.json")) return rel.Substring(0, rel.Length - 11);
			string ext = Path.GetExtension(rel).ToLowerInvariant();
			return TextExtensions.Contains(ext) ? rel.Substring(0, rel.Length - ext.Length) : null;
		}

		static IEnumerable<string> Files(string folder, bool recursive)
		{
			string dir = Path.Combine(Root, folder);
			if (!Directory.Exists(dir)) return new string[0];
			return Directory.GetFiles(dir, "*", recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly)
				.Where(f => KeyOf(f) != null).OrderBy(f => f, StringComparer.Ordinal);
		}

		static Object LoadFile(string file)
		{
			if (s_Loaded.TryGetValue(file, out Object o)) return o;
			string key = KeyOf(file);
			string name = key.Substring(key.LastIndexOf('/') + 1);
			if (file.EndsWith(".prefab.json")) o = PrefabReader.ReadPrefab(File.ReadAllText(file), name);
			else if (file.EndsWith(".asset.json")) o = PrefabReader.ReadAsset(File.ReadAllText(file), name);
			else o = new TextAsset { name = name, m_Bytes = File.ReadAllBytes(file) };
			s_Loaded[file] = o;
			return o;
		}

		static Object As(Object asset, Type type)
		{
			if (type.IsInstanceOfType(asset)) return asset;
			if (asset is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			return null;
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type type)
		{
			string folder = Path.GetDirectoryName(path) ?? "";
			foreach (string file in Files(folder, false))
			{
				if (KeyOf(file) != path.Replace('\\', '/')) continue;
				Object found = As(LoadFile(file), type);
				if (found != null) return found;
			}
			Type art = ArtTypes.FirstOrDefault(t => t == type);
			if (art == null) return null;
			string key = type.Name + ":" + path;
			if (!s_Placeholders.TryGetValue(key, out Object blank))
			{
				blank = (Object)Activator.CreateInstance(type, true);
				blank.name = path.Substring(path.LastIndexOf('/') + 1);
				Debug.Log("Resources: blank " + type.Name + " for " + path);
				s_Placeholders[key] = blank;
			}
			return blank;
		}

		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

		public static Object[] LoadAll(string path, Type type)
		{
			return Files(path, true).Select(f => As(LoadFile(f), type)).Where(o => o != null).ToArray();
		}

		public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }

		/// Every loaded object of the type, inactive scene objects and loaded assets included.
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			var list = new List<Object>();
			foreach (GameObject go in Runtime.SceneObjects())
			{
				if (type == typeof(GameObject)) list.Add(go);
				else list.AddRange(go.GetComponents(type));
			}
			list.AddRange(s_Loaded.Values.Where(type.IsInstanceOfType));
			return list.ToArray();
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			// Completes at once and frees nothing, whereas Unity's version unloads assets that are
			// no longer referenced.
			var op = new AsyncOperation();
			op.Complete();
			return op;
		}
	}
}
