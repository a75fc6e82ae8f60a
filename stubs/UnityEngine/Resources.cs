// Stand-in for Unity's engine: Resources. Loads what the host registered in EngineLoop.Assets, else a
// TextAsset from a file under any Resources folder of the game (Application.dataPath is the src/ folder).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly string[] sExtensions = { ".txt", ".bytes", ".json", ".xml", ".csv", "" };
		static string sScannedPath;
		static List<string> sFolders;

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object asset;
			if (EngineLoop.Assets.TryGetValue(path, out asset) && asset != null)
				return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
			if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
			foreach (string folder in Folders())
			{
				foreach (string ext in sExtensions)
				{
					string file = Path.Combine(folder, path + ext);
					if (File.Exists(file)) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
				}
			}
			return null;
		}

		// Loaded assets hold nothing that needs releasing here.
		public static void UnloadAsset(Object assetToUnload) { }

		static List<string> Folders()
		{
			string root = Application.dataPath;
			if (sFolders == null || sScannedPath != root)
			{
				sScannedPath = root;
				sFolders = new List<string>();
				if (Directory.Exists(root))
				{
					foreach (string dir in Directory.GetDirectories(root, "Resources", SearchOption.AllDirectories)) sFolders.Add(dir);
					sFolders.Sort(StringComparer.Ordinal);
				}
			}
			return sFolders;
		}
	}
}
