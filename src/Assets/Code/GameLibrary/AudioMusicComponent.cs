/*
 * Plays one music track at a time from the AudioSources under a persistent singleton object,
 * fading between tracks. The first Play starts its track at once at volume 0.5. Later Play calls
 * go through TransitionToTrack, which fades the current source out over 0.2 seconds, stops it, and
 * then fades the new one in. Mute stops new Play calls and silences the source that is playing.
 */
namespace LansaLix.Audio
{
    using UnityEngine;
    using System.Collections;
    using System.Linq;

    /// <summary>
    /// Currently ties into the AudioSystem but not completely necessary to use AudioSystem
    /// </summary>
    public class AudioMusicComponent : MonoSingleton<AudioMusicComponent>
    {
        private bool _mute = false;
        public bool Mute
        {
            get
            {
                return _mute;
            }

            set
            {
                _mute = value;
                if (_playingSource != null)
                {
                    // Unmuting sets the volume back to 0.5, the same level that Play and the
                    // fade-in use, not whatever volume the source had before.
                    _playingSource.volume = _mute ? 0 : 0.5f;
                }
            }
        }

        public bool Playing
        {
            get
            {
                // Stays true while a source is tracked, even after that track has ended by itself,
                // because only StopImmediately clears it.
                return (_playingSource != null);
            }
        }

        private AudioSource[] _audioSources;
        private AudioSource _playingSource;

        public override void Awake()
        {
            if (MonoSingleton<AudioMusicComponent>.Instance != null)
            {
                DestroyImmediate(gameObject);
                return;
            }

            base.Awake();
            // Keeps this object alive across scene loads so the current track is not cut off.
            DontDestroyOnLoad(this);

            // Only sources that are under this object at Awake can be played.
            _audioSources   = this.GetComponentsInChildren<AudioSource>();
        }

        /// <summary>
        /// Play the specified song name if it is properly configured in the _audioSources object
        /// </summary>
        /// <param name="name"></param>
        public void Play(string name)
        {
            if (_mute)
            {
                return;
            }

            // Matches on the name of each source's clip; if two clips share a name, the first one
            // wins.
            AudioSource song = _audioSources.FirstOrDefault(source => source.clip.name == name);
            if (song == null)
            {
                return;
            }

            // If the target is the currently playing song, just ignore this request
            if (_playingSource == song && _playingSource.isPlaying)
            {
                return;
            }

            // With nothing tracked, the song starts at once; otherwise the old source is faded out
            // first.
            if (_playingSource == null)
            {
                song.volume     = 0.5f;
                song.Play();
                _playingSource  = song;
            }
            else
            {
                StartCoroutine(TransitionToTrack(song));
            }
        }

        public void Stop()
        {
            // Passing null fades out and stops the current track without starting another; with
            // nothing playing it does nothing.
            StartCoroutine(TransitionToTrack(null));
        }

        private void StopImmediately()
        {
            if (_playingSource != null)
            {
                _playingSource.Stop();
                _playingSource  = null;
            }
        }

        private IEnumerator FadeVolume(AudioSource source, float targetVolume, float time)
        {
            if (source == null)
            {
                yield break;
            }

            float endTime       = Time.time + time;
            float volumeStart   = source.volume;

            while (Time.time < endTime)
            {
                // This is the fraction of the fade that has elapsed. For example, with time 0.2
                // and 0.05 seconds left, 1 - 0.05/0.2 = 0.75, so the volume is three quarters of
                // the way to the target.
                float tweenValue = 1f - ((endTime - Time.time) / time);
                source.volume = Mathf.Lerp(volumeStart, targetVolume, tweenValue);
                yield return false;
            }

            // Snaps to the exact target, since the last loop frame can stop short of it.
            source.volume = targetVolume;
        }

        private IEnumerator TransitionToTrack(AudioSource targetTrack)
        {
            if (_playingSource != null)
            {
                // Waits for the fade-out to finish before stopping the source, so the old track
                // does not cut off abruptly.
                yield return StartCoroutine(FadeVolume(_playingSource, 0.0f, 0.2f));
                StopImmediately();
            }

            if (targetTrack != null)
            {
                _playingSource          = targetTrack;
                // Starts silent so the fade-in rises from 0 to 0.5 over 0.2 seconds.
                _playingSource.volume   = 0.0f;
                _playingSource.Play();
                yield return StartCoroutine(FadeVolume(_playingSource, .5f, 0.2f));
            }
        }
    }
}
