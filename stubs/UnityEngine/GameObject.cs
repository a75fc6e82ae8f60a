// Stand-in for Unity's engine: GameObject (components, activation, messages, Find).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> mComponents = new List<Component>();
		internal bool mActiveSelf = true;
		internal readonly bool mIsAsset;
		Transform mTransform;

		public string tag = "Untagged";
		/// <summary>
		/// There is no range check here. Unity rejects layers outside 0 to 31, while this field
		/// accepts any int.
		/// </summary>
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			mIsAsset = EngineLoop.sAssetMode > 0;
			mTransform = new Transform();
			mTransform.mGameObject = this;
			mComponents.Add(mTransform);
			if (!mIsAsset) EngineLoop.sObjects.Add(this);
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform { get { return mTransform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return mActiveSelf; } }
		public bool activeInHierarchy
		{
			get { return !mIsAsset && !mDestroyed && mActiveSelf && (mTransform.parent == null || mTransform.parent.gameObject.activeInHierarchy); }
		}
		public bool CompareTag(string t) { return tag == t; }

		public void SetActive(bool value)
		{
			if (mActiveSelf == value) return;
			bool wasActive = activeInHierarchy;
			mActiveSelf = value;
			if (!wasActive && activeInHierarchy) EngineLoop.Activate(this);
			else if (wasActive && !activeInHierarchy) EngineLoop.Deactivate(this);
		}

		// ------------------------------------------------------------------ components
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.mGameObject = this;
			mComponents.Add(c);
			if (c is MonoBehaviour mb) EngineLoop.Added(mb);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in mComponents) if (type.IsInstanceOfType(c) && !c.mDestroyed) return c;
			return null;
		}
		public Component GetComponent(string type)
		{
			foreach (Component c in mComponents) if (c.GetType().Name == type && !c.mDestroyed) return c;
			return null;
		}
		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (Component c in mComponents) if (c is T t && !c.mDestroyed) list.Add(t);
			return list.ToArray();
		}
		public Component[] GetComponents(Type type) { return mComponents.FindAll(c => type.IsInstanceOfType(c) && !c.mDestroyed).ToArray(); }

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}
		public Component GetComponentInChildren(Type type)
		{
			foreach (Component c in GetComponentsInChildren<Component>(false)) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}
		static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !go.mActiveSelf) return;
			foreach (Component c in go.mComponents) if (c is T t && !c.mDestroyed) list.Add(t);
			foreach (Transform child in go.mTransform.mChildren) Collect(child.gameObject, includeInactive, list);
		}
		/// <summary>
		/// Inactive objects are searched too here. Unity's GetComponentInParent skips inactive
		/// GameObjects unless told to include them.
		/// </summary>
		public T GetComponentInParent<T>()
		{
			for (Transform t = mTransform; t != null; t = t.parent)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}
		/// <summary>
		/// includeInactive is ignored, and components on inactive parents are always returned.
		/// Unity leaves them out unless it is true.
		/// </summary>
		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			for (Transform t = mTransform; t != null; t = t.parent) list.AddRange(t.gameObject.GetComponents<T>());
			return list.ToArray();
		}

		// ------------------------------------------------------------------ messages
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in mComponents.ToArray())
			{
				if (!(c is MonoBehaviour) || c.mDestroyed) continue;
				received |= Invoke(c, methodName, value);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		/// <summary>
		/// The options are ignored, and nothing is logged when no script has the method. Unity logs
		/// an error under RequireReceiver.
		/// </summary>
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			foreach (MonoBehaviour mb in GetComponentsInChildren<MonoBehaviour>()) Invoke(mb, methodName, value);
		}

		internal static bool Invoke(object target, string methodName, object value)
		{
			for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != methodName) continue;
					ParameterInfo[] ps = m.GetParameters();
					object result;
					if (ps.Length == 0) result = m.Invoke(target, null);
					else if (ps.Length == 1) result = m.Invoke(target, new[] { value });
					else continue;
					if (result is System.Collections.IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
					return true;
				}
			}
			return false;
		}

		// ------------------------------------------------------------------ lookup
		public static GameObject Find(string name)
		{
			foreach (GameObject go in EngineLoop.SceneObjects)
			{
				if (!go.activeInHierarchy) continue;
				if (name.Contains("/"))
				{
					string path = name.TrimStart('/');
					int slash = path.IndexOf('/');
					if (go.mTransform.parent == null && go.name == path.Substring(0, slash))
					{
						Transform t = go.mTransform.Find(path.Substring(slash + 1));
						if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
					}
				}
				else if (go.name == name) return go;
			}
			return null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			var list = new List<GameObject>();
			// A tag that is not defined gives an empty array here, where Unity throws a
			// UnityException.
			foreach (GameObject go in EngineLoop.SceneObjects) if (go.activeInHierarchy && go.tag == tag) list.Add(go);
			return list.ToArray();
		}

		internal override void DestroyNow()
		{
			if (mDestroyed) return;
			if (activeInHierarchy) EngineLoop.Deactivate(this);
			foreach (Transform child in mTransform.mChildren.ToArray()) child.gameObject.DestroyNow();
			foreach (Component c in mComponents.ToArray()) if (c != mTransform) c.DestroyNow();
			mTransform.SetParent(null, false);
			mDestroyed = mTransform.mDestroyed = true;
			EngineLoop.sObjects.Remove(this);
		}
	}
}
