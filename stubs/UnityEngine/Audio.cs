// Stand-in for Unity's engine: AudioSource and AudioClip. No sound comes out; the source keeps what it is set to play.
namespace UnityEngine
{
	// The host builds clips as the project's assets: a name and a length in seconds.
	public class AudioClip : Object
	{
		public float length;
	}

	public class AudioSource : Behaviour
	{
		bool mPlaying;
		float mStart;

		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;

		public void Play() { mPlaying = true; mStart = Time.time; }
		public void Stop() { mPlaying = false; }

		// Plays from Play() until Stop(); a source that does not loop also ends once its clip's length has
		// passed (Time.time), playing through the frame in which it ends: no clip or a zero length ends it the
		// frame after Play().
		public bool isPlaying
		{
			get { return mPlaying && (loop || Time.time - mStart <= (clip != null ? clip.length : 0f)); }
		}
	}
}
