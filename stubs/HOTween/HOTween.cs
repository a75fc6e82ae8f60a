// Stand-in for HOTween (Holoville's tween engine for Unity): HOTween. Plain working replacement; tweens advance from the frame loop.
using System;
using System.Collections.Generic;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween
{
	public class HOTween
	{
		static readonly List<ABSTweenComponent> sTweens = new List<ABSTweenComponent>();
		static HOTweenRunner sRunner;

		public static Tweener To(object target, float duration, TweenParms parms) { return Start(new Tweener(target, duration, parms, Tweener.Mode.To)); }
		public static Tweener To(object target, float duration, string propName, object endValue) { return To(target, duration, new TweenParms().Prop(propName, endValue)); }
		public static Tweener From(object target, float duration, TweenParms parms) { return Start(new Tweener(target, duration, parms, Tweener.Mode.From)); }
		// The punch goes toward the given value and comes back to the start value; amplitude and period are not modelled.
		public static Tweener Punch(object target, float duration, TweenParms parms, float punchAmplitude, float punchPeriod) { return Start(new Tweener(target, duration, parms, Tweener.Mode.Punch)); }
		public static Tweener Punch(object target, float duration, string propName, object toValue, float punchAmplitude, float punchPeriod)
		{
			return Punch(target, duration, new TweenParms().Prop(propName, toValue), punchAmplitude, punchPeriod);
		}

		// Kills the given tween/sequence, or every running tween whose target is the given object.
		public static int Kill(object target)
		{
			ABSTweenComponent tween = target as ABSTweenComponent;
			if (tween != null)
			{
				if (tween.destroyed) return 0;
				tween.Kill();
				return 1;
			}
			int count = 0;
			foreach (ABSTweenComponent t in sTweens.ToArray())
			{
				Tweener tw = t as Tweener;
				if (tw != null && ReferenceEquals(tw.target, target)) { tw.Kill(); count++; }
			}
			return count;
		}

		static Tweener Start(Tweener tween) { Add(tween); return tween; }

		internal static void Add(ABSTweenComponent tween)
		{
			if (sRunner == null)
			{
				// A new world (or the first tween): tweens of a former runner are dropped.
				sTweens.Clear();
				GameObject go = new GameObject("HOTween");
				UnityEngine.Object.DontDestroyOnLoad(go);
				sRunner = go.AddComponent<HOTweenRunner>();
			}
			if (!sTweens.Contains(tween)) sTweens.Add(tween);
		}

		internal static void Remove(ABSTweenComponent tween) { sTweens.Remove(tween); }

		internal static void Step(float dt)
		{
			foreach (ABSTweenComponent tween in sTweens.ToArray())
			{
				bool finished;
				try { finished = tween.Update(dt); }
				catch (Exception e) { Debug.LogException(e); finished = true; }
				if (finished) sTweens.Remove(tween);
			}
		}
	}

	// The hidden object whose Update drives every tween.
	internal sealed class HOTweenRunner : MonoBehaviour
	{
		void Update() { HOTween.Step(Time.deltaTime); }
	}
}
