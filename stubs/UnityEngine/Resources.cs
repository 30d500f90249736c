// Stand-in for the Unity engine (UnityEngine.Resources): TextAssets are files under Engine.resourcesFolder; any other asset is a blank placeholder of the asked type (the art is missing).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly string[] textExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml", ".fnt" };
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = Engine.resourcesFolder + "|" + path + "|" + systemTypeInstance.FullName;
			Object o;
			if (cache.TryGetValue(key, out o) && o != null) return o;
			if (systemTypeInstance == typeof(Object) || systemTypeInstance == typeof(TextAsset))
			{
				string file = FindTextFile(path);
				o = file == null ? null : new TextAsset(File.ReadAllBytes(file));
			}
			else if (systemTypeInstance == typeof(GameObject)) o = Prefab(path);
			else if (typeof(Component).IsAssignableFrom(systemTypeInstance))
			{
				GameObject go = Prefab(path);
				o = go.GetComponent(systemTypeInstance) ?? go.AddComponent(systemTypeInstance);
			}
			else if (systemTypeInstance == typeof(Texture2D)) o = new Texture2D(2, 2);
			else o = (Object)Activator.CreateInstance(systemTypeInstance, true);
			if (o == null) return null;
			o.name = Path.GetFileName(path);
			cache[key] = o;
			return o;
		}

		static GameObject Prefab(string path)
		{
			GameObject go = GameObject.NewAsset(Path.GetFileName(path));
			if (Engine.prefabFiller != null) Engine.prefabFiller(path, go);
			return go;
		}

		// A new world starts with the prefabs as the host holds them (what a test changed on one does not outlive it).
		internal static void Reset() { cache.Clear(); }

		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (string key in cache.Where(p => p.Value == assetToUnload).Select(p => p.Key).ToList()) cache.Remove(key);
		}

		// Unity's Resources paths ignore case; an exact match is tried first.
		static string FindTextFile(string path)
		{
			string root = Engine.resourcesFolder;
			if (root == null || !Directory.Exists(root)) return null;
			string exact = textExtensions.Select(e => Path.Combine(root, path + e)).FirstOrDefault(File.Exists);
			return exact ?? Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories).FirstOrDefault(f =>
				textExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()) &&
				string.Equals(Path.GetRelativePath(root, f).Replace('\\', '/').Substring(0, Path.GetRelativePath(root, f).Length - Path.GetExtension(f).Length), path.Replace('\\', '/'), StringComparison.OrdinalIgnoreCase));
		}
	}
}
