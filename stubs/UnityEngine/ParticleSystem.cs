// Stand-in for Unity's engine: ParticleSystem. No particles; it keeps whether it is playing.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		bool mPlaying;
		float mStart;

		// Inspector values; a system the host did not set up runs once for 1 s.
		public float duration = 1f;
		public bool loop;

		public float time
		{
			get { return mPlaying ? Time.time - mStart : 0f; }
			set { mStart = Time.time - value; }
		}

		// Plays from Play() until Stop(); one that does not loop also ends once its duration has passed,
		// playing through the frame in which it ends. Particles live no longer than the emission.
		public bool isPlaying { get { return mPlaying && (loop || Time.time - mStart <= duration); } }

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			foreach (ParticleSystem ps in Family(withChildren)) { ps.mPlaying = true; ps.mStart = Time.time; }
		}

		public void Stop() { Stop(true); }
		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem ps in Family(withChildren)) ps.mPlaying = false;
		}

		// Removes the particles already emitted: there are none to remove.
		public void Clear() { }
		public void Clear(bool withChildren) { }

		public bool IsAlive() { return IsAlive(true); }
		public bool IsAlive(bool withChildren)
		{
			foreach (ParticleSystem ps in Family(withChildren)) if (ps.isPlaying) return true;
			return false;
		}

		ParticleSystem[] Family(bool withChildren)
		{
			return withChildren ? gameObject.GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
		}
	}
}
