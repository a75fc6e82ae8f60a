// Stand-in for Unity's engine: legacy Animation (AnimationState, AnimationClip) and Mecanim's Animator.
// No playback: they keep what is played and set. A clip plays for its length, measured with Time.time.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum AnimationBlendMode { Blend = 0, Additive = 1 }

	// The host builds clips as the project's assets: a name and a length in seconds (1 s when not given).
	public class AnimationClip : Object
	{
		public float length = 1f;
		public WrapMode wrapMode;
	}

	public class AnimationState
	{
		internal float mStart;
		public string name;
		public float length = 1f;
		public bool enabled;
		public WrapMode wrapMode;
		public AnimationBlendMode blendMode;

		// Looping modes play until stopped; the others play through the frame in which their length ends.
		internal bool Playing
		{
			get { return enabled && (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever || Time.time - mStart <= length); }
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		[SerializeField] AnimationClip mClip;
		[SerializeField] List<AnimationClip> mClips = new List<AnimationClip>();
		[SerializeField] List<string> mClipNames = new List<string>();
		readonly List<AnimationState> mStates = new List<AnimationState>();

		public bool playAutomatically = true;
		public WrapMode wrapMode;

		// The default clip; when the host set none, a 1 s clip named "Default" stands for it.
		public AnimationClip clip
		{
			get { if (mClip == null) mClip = new AnimationClip { name = "Default" }; return mClip; }
			set { mClip = value; }
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			mClips.Add(clip);
			mClipNames.Add(newName);
		}

		// States are made on demand, from the clip of that name when the host added one.
		public AnimationState this[string name]
		{
			get
			{
				AnimationState state = mStates.Find(s => s.name == name);
				if (state == null)
				{
					state = new AnimationState { name = name, wrapMode = wrapMode };
					int i = mClipNames.IndexOf(name);
					AnimationClip c = i >= 0 ? mClips[i] : (mClip != null && mClip.name == name ? mClip : null);
					if (c != null)
					{
						state.length = c.length;
						if (c.wrapMode != WrapMode.Default) state.wrapMode = c.wrapMode;
					}
					mStates.Add(state);
				}
				return state;
			}
		}

		public bool Play() { return Play(clip.name); }
		public bool Play(string animation)
		{
			foreach (AnimationState s in mStates) s.enabled = false;
			AnimationState state = this[animation];
			state.enabled = true;
			state.mStart = Time.time;
			return true;
		}

		public void Stop() { foreach (AnimationState s in mStates) s.enabled = false; }
		public void Stop(string name) { this[name].enabled = false; }

		public bool IsPlaying(string name)
		{
			AnimationState state = mStates.Find(s => s.name == name);
			return state != null && state.Playing;
		}
		public bool isPlaying { get { return mStates.Exists(s => s.Playing); } }

		public IEnumerator GetEnumerator() { return mStates.GetEnumerator(); }
	}

	public class RuntimeAnimatorController : Object { }

	public struct AnimatorStateInfo
	{
		public int nameHash;
		public bool loop;
	}

	// Mecanim's Animator: keeps its parameters and the state last entered with Play (none: hash 0).
	// It runs no state machine, so parameters do not move it between states and it is never in a transition.
	public class Animator : Behaviour
	{
		readonly Dictionary<int, float> mParams = new Dictionary<int, float>();
		int mStateHash;

		public RuntimeAnimatorController runtimeAnimatorController;
		public bool applyRootMotion;

		public static int StringToHash(string name)
		{
			unchecked
			{
				uint h = 2166136261;
				foreach (char c in name ?? string.Empty) h = (h ^ c) * 16777619;
				return (int)h;
			}
		}

		public void Play(string stateName) { mStateHash = StringToHash(stateName); }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { nameHash = mStateHash }; }
		public bool IsInTransition(int layerIndex) { return false; }

		float Get(int id) { float v; return mParams.TryGetValue(id, out v) ? v : 0f; }
		public bool GetBool(int id) { return Get(id) != 0f; }
		public int GetInteger(int id) { return (int)Get(id); }
		public float GetFloat(int id) { return Get(id); }
		public void SetBool(int id, bool value) { mParams[id] = value ? 1f : 0f; }
		public void SetInteger(int id, int value) { mParams[id] = value; }
		public void SetFloat(int id, float value) { mParams[id] = value; }
	}
}
