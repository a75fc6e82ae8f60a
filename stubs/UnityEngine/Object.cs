// Stand-in for Unity's engine (UnityEngine.Object): names, Instantiate as a deep clone, Destroy at end of frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object
	{
		static int sNextId = 1;
		readonly int mId = sNextId++;
		string mName;
		internal bool mDestroyed;
		internal bool mDontDestroy;

		public virtual string name { get { return mName; } set { mName = value; } }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }
		public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && mDestroyed); }
		public override int GetHashCode() { return mId; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.mDestroyed; }
		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		// ------------------------------------------------------------------ destruction
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			EngineLoop.QueueDestroy(obj, Time.time + t);
		}
		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (IsNull(obj)) return;
			// The allowDestroyingAssets argument is ignored here, so any object is destroyed at
			// once; Unity refuses to destroy an asset unless it is true.
			obj.DestroyNow();
		}
		internal virtual void DestroyNow() { mDestroyed = true; }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// This marks the root of whatever hierarchy the target is in; Unity applies
			// DontDestroyOnLoad only to a root GameObject and warns for a child.
			if (go != null) go.transform.root.gameObject.mDontDestroy = true;
		}

		public static T[] FindObjectsOfType<T>() where T : Object { return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o); }
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in EngineLoop.SceneObjects)
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsAssignableFrom(typeof(GameObject))) found.Add(go);
				foreach (Component c in go.mComponents) if (type.IsInstanceOfType(c)) found.Add(c);
			}
			return found.ToArray();
		}

		// ------------------------------------------------------------------ instantiation
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
		public static Object Instantiate(Object original, Transform parent)
		{
			Object clone = Instantiate(original);
			GameObject go = clone as GameObject ?? (clone as Component)?.gameObject;
			if (go != null) go.transform.SetParent(parent, false);
			return clone;
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object clone = Instantiate(original);
			GameObject go = clone as GameObject ?? (clone as Component)?.gameObject;
			if (go != null) { go.transform.position = position; go.transform.rotation = rotation; }
			return clone;
		}
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }

		public static Object Instantiate(Object original)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null)
			{
				// An object outside a GameObject tree is copied shallowly here, so reference
				// fields such as a Material's colour table stay shared with the original; Unity
				// gives the clone its own copy.
				Object copy = (Object)original.MemberwiseClone();
				copy.mDestroyed = false;
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			GameObject root;
			using (EngineLoop.DeferLifecycle())
			{
				root = CloneTree(srcGo, null, map);
				foreach (var pair in map)
					if (pair.Key is Component src && !(src is Transform)) CopySerializedFields(src, pair.Value, map);
				root.name = srcGo.name + "(Clone)";
			}
			return original is GameObject ? root : map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name);
			go.mActiveSelf = src.mActiveSelf;
			go.tag = src.tag;
			go.layer = src.layer;
			map[src] = go;
			map[src.transform] = go.transform;
			if (parent != null) go.transform.SetParent(parent, false);
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			foreach (Component c in src.mComponents)
			{
				if (c is Transform) continue;
				Component copy = go.AddComponent(c.GetType());
				map[c] = copy;
			}
			foreach (Transform child in src.transform.mChildren.ToArray())
				CloneTree(child.gameObject, go.transform, map);
			return go;
		}

		// Unity copies the serialized fields: public or [SerializeField], not [NonSerialized]; object references
		// inside the cloned tree point at the clones.
		internal static void CopySerializedFields(object src, object dst, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!IsSerialized(f)) continue;
					f.SetValue(dst, CloneValue(f.GetValue(src), map, 0));
				}
			}
		}

		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
			if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		static object CloneValue(object value, Dictionary<Object, Object> map, int depth)
		{
			// A null field stays null in the clone; Unity's serializer gives a null string or
			// [Serializable] class field back as an empty string or a new instance.
			if (value == null) return null;
			if (value is Object uo) return map.TryGetValue(uo, out Object mapped) ? mapped : uo;
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string || t.IsValueType || depth > 8) return value;
			if (value is Array arr)
			{
				var copy = Array.CreateInstance(t.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) copy.SetValue(CloneValue(arr.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (value is IList list && t.IsGenericType)
			{
				var copy = (IList)Activator.CreateInstance(t);
				foreach (object item in list) copy.Add(CloneValue(item, map, depth + 1));
				return copy;
			}
			if (t.IsSerializable && !(value is Delegate))
			{
				object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
				for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
					foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						f.SetValue(copy, f.IsNotSerialized ? f.GetValue(value) : CloneValue(f.GetValue(value), map, depth + 1));
				return copy;
			}
			// Any other value, such as a public Dictionary, is returned as is, so the clone shares
			// it with the original; Unity does not serialize such a field and leaves the clone's
			// initial value.
			return value;
		}
	}
}
