// Stand-in for Unity's engine: the player loop. The host (or a test) registers the scenes it builds and the
// prefabs it makes, loads a scene and runs frames; scripts get their messages in Unity's order.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		internal static readonly List<GameObject> sObjects = new List<GameObject>();
		internal static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
		internal static int sAssetMode;
		static int sDefer;
		static readonly List<MonoBehaviour> sDeferred = new List<MonoBehaviour>();
		static readonly Dictionary<string, Action> sScenes = new Dictionary<string, Action>();
		static readonly List<KeyValuePair<Object, float>> sDestroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, MethodInfo> sMessages = new Dictionary<string, MethodInfo>();
		static string sPendingScene;

		/// <summary>Prefabs and other assets by Resources path; Resources.Load looks here first.</summary>
		public static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>();
		/// <summary>Called with the scene's name each time a scene is loaded, before its objects are built.</summary>
		public static event Action<string> SceneLoading;
		public static float FixedStep = 1f / 30f;
		public static bool QuitRequested { get; internal set; }

		public static GameObject[] SceneObjects { get { return sObjects.ToArray(); } }

		public static void RegisterScene(string name, Action build) { sScenes[name] = build; }

		/// <summary>Makes a GameObject tree that is an asset (a prefab): it gets no messages until it is instantiated.</summary>
		public static GameObject MakePrefab(string name, Action<GameObject> fill = null)
		{
			sAssetMode++;
			try
			{
				var go = new GameObject(name);
				if (fill != null) fill(go);
				return go;
			}
			finally { sAssetMode--; }
		}

		/// <summary>A fresh world: every object destroyed, no scenes or assets, time at zero.</summary>
		public static void Reset(string persistentDataPath)
		{
			foreach (GameObject go in sObjects.ToArray()) if (go.transform.parent == null) go.DestroyNow();
			sObjects.Clear(); sCoroutines.Clear(); sDeferred.Clear(); sDestroyQueue.Clear();
			sScenes.Clear(); Assets.Clear(); SceneLoading = null;
			sPendingScene = null; sDefer = 0; QuitRequested = false;
			Time.Reset();
			Input.Reset();
			Random.InitState(0);
			Application.sLoadedLevelName = string.Empty;
			if (persistentDataPath != null) Application.persistentDataPath = persistentDataPath;
		}

		// ------------------------------------------------------------------ scenes
		internal static void RequestLoad(string name) { sPendingScene = name; }

		public static void LoadScene(string name)
		{
			sPendingScene = null;
			Action build;
			if (!sScenes.TryGetValue(name, out build))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (GameObject go in sObjects.ToArray())
				if (go.transform.parent == null && !go.mDontDestroy) go.DestroyNow();
			Application.sLoadedLevelName = name;
			if (SceneLoading != null) SceneLoading(name);
			using (DeferLifecycle()) build();
		}

		// ------------------------------------------------------------------ frames
		public static void Frames(int count) { for (int i = 0; i < count; i++) Frame(); }

		public static void Frame()
		{
			// Each frame moves time forward by the fixed FixedStep rather than by real elapsed
			// time as in Unity, so every run steps the same way.
			Time.Advance(FixedStep);
			Input.BeginFrame();
			for (int pass = 0; pass < 8 && RunStarts(); pass++) { }
			// Only Update and LateUpdate are sent each frame. Unity also sends FixedUpdate on its
			// physics steps and OnGUI for immediate-mode GUI, and scripts here never receive
			// either.
			foreach (MonoBehaviour mb in Live(true)) mb.Message("Update");
			RunCoroutines(false);
			foreach (MonoBehaviour mb in Live(true)) mb.Message("LateUpdate");
			RunCoroutines(true);
			for (int i = 0; i < sDestroyQueue.Count; i++)
			{
				if (sDestroyQueue[i].Value > Time.time) continue;
				Object o = sDestroyQueue[i].Key;
				sDestroyQueue.RemoveAt(i--);
				o.DestroyNow();
			}
			if (sPendingScene != null) LoadScene(sPendingScene);
		}

		static List<MonoBehaviour> Live(bool started)
		{
			var list = new List<MonoBehaviour>();
			foreach (GameObject go in sObjects.ToArray())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.mComponents.ToArray())
					if (c is MonoBehaviour mb && mb.mLive && mb.mStarted == started) list.Add(mb);
			}
			return list;
		}

		static bool RunStarts()
		{
			List<MonoBehaviour> list = Live(false);
			foreach (MonoBehaviour mb in list)
			{
				if (mb.mStarted || !mb.mLive) continue;
				mb.mStarted = true;
				mb.Message("Start");
			}
			return list.Count > 0;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in sCoroutines.ToArray())
			{
				if (c.mDone || c.mOwner.mDestroyed || !c.mOwner.gameObject.activeInHierarchy)
				{
					c.mDone = true;
					sCoroutines.Remove(c);
					c.mOwner.mCoroutines.Remove(c);
					continue;
				}
				bool ready = endOfFrame ? c.mWait is WaitForEndOfFrame : (c.mStepFrame != Time.frameCount && c.ReadyInUpdate());
				if (!ready) continue;
				c.Step();
				if (c.mDone) { sCoroutines.Remove(c); c.mOwner.mCoroutines.Remove(c); }
			}
		}

		// ------------------------------------------------------------------ destruction
		internal static void QueueDestroy(Object obj, float time) { sDestroyQueue.Add(new KeyValuePair<Object, float>(obj, time)); }

		// ------------------------------------------------------------------ script messages
		internal static MethodInfo Lifecycle(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo m;
			if (sMessages.TryGetValue(key, out m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			sMessages[key] = m;
			return m;
		}

		sealed class DeferScope : IDisposable
		{
			public void Dispose()
			{
				if (--sDefer > 0) return;
				MonoBehaviour[] pending = sDeferred.ToArray();
				sDeferred.Clear();
				foreach (MonoBehaviour mb in pending) Awaken(mb);
			}
		}
		internal static IDisposable DeferLifecycle() { sDefer++; return new DeferScope(); }

		internal static void Added(MonoBehaviour mb)
		{
			if (mb.gameObject.mIsAsset) return;
			if (sDefer > 0) sDeferred.Add(mb);
			else Awaken(mb);
		}

		static void Awaken(MonoBehaviour mb)
		{
			if (mb.mDestroyed || !mb.gameObject.activeInHierarchy) return;
			if (!mb.mAwoken)
			{
				mb.mAwoken = true;
				mb.Message("Awake");
			}
			Refresh(mb);
		}

		// Calls OnEnable / OnDisable when the script's enabled-and-active state changes.
		static void Refresh(MonoBehaviour mb)
		{
			bool live = mb.mAwoken && mb.mEnabled && !mb.mDestroyed && mb.gameObject.activeInHierarchy;
			if (live == mb.mLive) return;
			mb.mLive = live;
			mb.Message(live ? "OnEnable" : "OnDisable");
		}

		internal static void Activate(GameObject go)
		{
			foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>())
			{
				if (sDefer > 0) sDeferred.Add(mb);
				else Awaken(mb);
			}
		}

		internal static void Deactivate(GameObject go)
		{
			foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true))
			{
				Refresh(mb);
				if (!mb.gameObject.activeInHierarchy) mb.StopAllCoroutines();
			}
		}

		internal static void EnabledChanged(MonoBehaviour mb) { if (sDefer == 0 || mb.mAwoken) Refresh(mb); }

		internal static void Destroyed(MonoBehaviour mb)
		{
			if (mb.mLive) { mb.mLive = false; mb.Message("OnDisable"); }
			mb.StopAllCoroutines();
			if (mb.mAwoken) mb.Message("OnDestroy");
		}
	}
}
