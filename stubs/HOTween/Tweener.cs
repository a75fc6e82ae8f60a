// Stand-in for HOTween (Holoville's tween engine for Unity): Tweener, a tween of fields/properties of one target.
using System;
using System.Collections.Generic;
using System.Reflection;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween
{
	public class Tweener : ABSTweenComponent
	{
		internal enum Mode { To, From, Punch }

		class PropTween
		{
			public PropertyInfo property;
			public FieldInfo field;
			public Type type;
			public TweenParms.PropValue parm;
			public float[] from;
			public float[] to;
		}

		readonly object mTarget;
		readonly Mode mMode;
		readonly EaseType mEase;
		readonly List<PropTween> mProps = new List<PropTween>();

		public object target { get { return mTarget; } }

		internal Tweener(object target, float duration, TweenParms parms, Mode mode)
		{
			mTarget = target;
			mDuration = duration;
			mMode = mode;
			mEase = parms.mEase;
			parms.ApplyTo(this);
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			foreach (TweenParms.PropValue parm in parms.mProps)
			{
				PropTween p = new PropTween { parm = parm };
				for (Type t = target.GetType(); t != null && p.property == null && p.field == null; t = t.BaseType)
				{
					p.property = t.GetProperty(parm.name, flags | BindingFlags.DeclaredOnly);
					if (p.property == null) p.field = t.GetField(parm.name, flags | BindingFlags.DeclaredOnly);
				}
				if (p.property == null && p.field == null)
				{
					Debug.LogWarning("HOTween: " + target.GetType().Name + " has no field or property '" + parm.name + "'");
					continue;
				}
				p.type = p.property != null ? p.property.PropertyType : p.field.FieldType;
				mProps.Add(p);
			}
			if (mode == Mode.From)
			{
				// A From tween shows its start value at once.
				EnsureStarted();
				Render(0f, 0, false);
			}
		}

		protected override void Startup()
		{
			foreach (PropTween p in mProps)
			{
				float[] current = ToFloats(p.property != null ? p.property.GetValue(mTarget) : p.field.GetValue(mTarget));
				float[] given = ToFloats(p.parm.value);
				Array.Resize(ref given, current.Length);
				if (p.parm.relative)
					for (int i = 0; i < given.Length; i++) given[i] += current[i];
				p.from = mMode == Mode.From ? given : current;
				p.to = mMode == Mode.From ? current : given;
			}
		}

		protected override void Render(float t, int loop, bool backwards)
		{
			UnityEngine.Object unityTarget = mTarget as UnityEngine.Object;
			if (!ReferenceEquals(unityTarget, null) && unityTarget == null)
			{
				Kill();
				return;
			}
			float x = mDuration > 0f ? Mathf.Clamp01(t / mDuration) : 1f;
			// Any ease type not handled in Ease comes out linear in this stub, unlike HOTween,
			// which gives every EaseType its own curve.
			float k = mMode == Mode.Punch ? (float)Math.Sin(Math.PI * x) : Ease(mEase, x);
			if (mLoopType == LoopType.Incremental) k += loop;
			foreach (PropTween p in mProps)
			{
				float[] v = new float[p.from.Length];
				for (int i = 0; i < v.Length; i++) v[i] = p.from[i] + (p.to[i] - p.from[i]) * k;
				object value = FromFloats(p.type, v);
				if (p.property != null) p.property.SetValue(mTarget, value);
				else p.field.SetValue(mTarget, value);
			}
		}

		static float Ease(EaseType ease, float x)
		{
			const float c1 = 1.70158f, c3 = c1 + 1f;
			switch (ease)
			{
				case EaseType.EaseOutQuad: return 1f - (1f - x) * (1f - x);
				case EaseType.EaseInCubic: return x * x * x;
				case EaseType.EaseOutCubic: return 1f - (1f - x) * (1f - x) * (1f - x);
				case EaseType.EaseInOutCubic: return x < 0.5f ? 4f * x * x * x : 1f - (float)Math.Pow(-2f * x + 2f, 3) / 2f;
				case EaseType.EaseInOutSine: return -((float)Math.Cos(Math.PI * x) - 1f) / 2f;
				case EaseType.EaseInQuint: return x * x * x * x * x;
				case EaseType.EaseInBack: return c3 * x * x * x - c1 * x * x;
				case EaseType.EaseOutBack: return 1f + c3 * (x - 1f) * (x - 1f) * (x - 1f) + c1 * (x - 1f) * (x - 1f);
				case EaseType.EaseInOutCirc:
					return x < 0.5f ? (1f - (float)Math.Sqrt(1f - 4f * x * x)) / 2f : ((float)Math.Sqrt(1f - (2f - 2f * x) * (2f - 2f * x)) + 1f) / 2f;
				default: return x;
			}
		}

		static float[] ToFloats(object value)
		{
			switch (value)
			{
				case float f: return new[] { f };
				case int i: return new[] { (float)i };
				case double d: return new[] { (float)d };
				case Vector2 v: return new[] { v.x, v.y };
				case Vector3 v: return new[] { v.x, v.y, v.z };
				case Vector4 v: return new[] { v.x, v.y, v.z, v.w };
				case Color c: return new[] { c.r, c.g, c.b, c.a };
				case Quaternion q: Vector3 e = q.eulerAngles; return new[] { e.x, e.y, e.z };
			}
			// Any type not listed above throws in this stub, while HOTween also has plug-ins for
			// other types such as strings and Rects.
			throw new ArgumentException("HOTween: cannot tween a value of type " + (value == null ? "null" : value.GetType().Name));
		}

		static object FromFloats(Type type, float[] v)
		{
			if (type == typeof(float)) return v[0];
			if (type == typeof(int)) return (int)Math.Round(v[0]);
			if (type == typeof(double)) return (double)v[0];
			if (type == typeof(Vector2)) return new Vector2(v[0], v[1]);
			if (type == typeof(Vector3)) return new Vector3(v[0], v[1], v[2]);
			if (type == typeof(Vector4)) return new Vector4(v[0], v[1], v[2], v[3]);
			if (type == typeof(Color)) return new Color(v[0], v[1], v[2], v[3]);
			return Quaternion.Euler(v[0], v[1], v[2]);
		}
	}
}
