// Stand-in for Unity's engine: Application (scene loading through the scenes the host registered, paths).
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor, WebGLPlayer }

	public static class Application
	{
		internal static string sLoadedLevelName = string.Empty;
		static string sDataPath;

		public static string loadedLevelName { get { return sLoadedLevelName; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		/// <summary>
		/// A fixed value in this stub; Unity returns the version set in the project's player
		/// settings.
		/// </summary>
		public static string version { get { return "1.0"; } }

		/// <summary>The src/ folder of the checkout: the game's assets live there.</summary>
		public static string dataPath
		{
			get { return sDataPath ?? (sDataPath = FindSrc()); }
			// Settable in this stub, unlike Unity, where dataPath is read-only.
			set { sDataPath = value; }
		}
		public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }
		public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "MatchQuest");

		static string FindSrc()
		{
			foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
				for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
					if (File.Exists(Path.Combine(d.FullName, "src", "InitialBoot.cs")))
						return Path.Combine(d.FullName, "src").Replace('\\', '/');
			return Path.Combine(Directory.GetCurrentDirectory(), "src");
		}

		public static void LoadLevel(string name) { EngineLoop.RequestLoad(name); }
		public static void Quit() { Debug.Log("Application.Quit"); EngineLoop.QuitRequested = true; }
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }
	}
}
