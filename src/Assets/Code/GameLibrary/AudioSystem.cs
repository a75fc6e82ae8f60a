namespace LansaLix.Audio
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    /// <summary>
    /// Owns a pool of AudioSource objects parented under one persistent "Audio" object. Playing
    /// sources are tracked together with their volume group so group volume changes and clip
    /// release can reach them.
    /// </summary>
    public class AudioSystem
    {
        private readonly ObjectPool<AudioSource>        _audioSourcePool;

        // Scene hierarchy stuff, not really important to the logic of the system at all
        private readonly Transform                      _audioGameObjectRootTransform;

        private readonly Dictionary<string, AudioRuntimeGroup> _audioGroups = new Dictionary<string, AudioRuntimeGroup>();
        private readonly List<Pair<AudioSource, VolumeGroup>> _playingAudioSources = new List<Pair<AudioSource, VolumeGroup>>();

        // array size is the number of elements in the VolumeGroup enumeration
        private readonly float[] _currentVolumeSettings                             = new float[System.Enum.GetNames(typeof (VolumeGroup)).Length];

        // Have to keep track of the last time this cue was played to avoid the case where we repeat the same cue multiple times in a single frame!
        private readonly Dictionary<string, float> _lastCuePlayTime = new Dictionary<string, float>();

        public AudioSystem()
        {
            GameObject objAudio     = new GameObject("Audio");
            _audioGameObjectRootTransform = objAudio.transform;

            // anything created by this system should not be destroyed, willy nilly, since it's the main thing that provides AudioSources, which we ALWAYS need for sfx and music
            UnityEngine.Object.DontDestroyOnLoad(objAudio);

            _audioSourcePool    = new ObjectPool<AudioSource>(() =>
            {
                GameObject sourceObject = new GameObject("AudioSource");

                sourceObject.transform.parent = _audioGameObjectRootTransform;

                AudioSource source  = sourceObject.AddComponent<AudioSource>();
                source.playOnAwake  = false;

                return source;
            }, 15, 0, 15);

            // Populate internal volume settings to 1.0 across all VolumeGroup types
            for (int i = 0; i < _currentVolumeSettings.Length; ++i)
            {
                _currentVolumeSettings[i] = 1.0f;
            }
        }

        /// <summary>
        /// Calls into this function may block on resource loading, might want to call it once per level to load in all level specific resources
        /// </summary>
        /// <param name="audioGroups"></param>
        public void LoadAudioGroups(List<AudioGroup> audioGroups)
        {
            // A null list loads nothing.
            if (audioGroups == null)
            {
                return;
            }

            foreach (AudioGroup group in audioGroups)
            {
                // if this key is already found, it means someone messed up and loaded the same audio group twice, definitely shouldn't be trying to hide the issue...
                // If the key is found, the add will throw an exception!
                _audioGroups.Add(group.CueName, new AudioRuntimeGroup(group));
            }
        }

        /// <summary>
        /// Is called in SFXComponent as well as MusicComponent
        /// </summary>
        public AudioSource Play(string cueName, bool loop = false, float pitchOverride = 0.0f, bool forcePlay = false)
        {
            if (!_audioGroups.ContainsKey(cueName))
            {
                return(null);
            }


            // ALLOW caller to ask that others don't interrupt.  Potentially add priority system?
            if (!forcePlay && _lastCuePlayTime.ContainsKey(cueName))
            {
                float fLastPlay = _lastCuePlayTime[cueName];
                // Repeat guard: a cue played at 1.00s is rejected again until more than 0.033s has
                // passed. A play at 1.02s returns null and one at 1.04s goes ahead; forcePlay
                // skips this check.
                if ((Time.time - fLastPlay) <= 0.033f)
                {
                    return(null);   // bail out, probably happens whenever effects or some other spastigramattic feature gets trigger excessively
                }
            }


            float volumeGroupSetting = _currentVolumeSettings[(int)_audioGroups[cueName].AudioGroup.VolumeGroup];
            // The time is stamped before a source is retrieved, so a call that then gets no source
            // from the pool still starts the repeat window.
            _lastCuePlayTime[cueName] = Time.time;
            AudioSource source = _audioSourcePool.Retrieve();
            if (source == null)
            {
                return(null);
            }

            source.clip         = _audioGroups[cueName].GetRandomClip();
            source.loop         = loop;
            // Final volume is group setting times cue volume, e.g. 0.5 * 0.8 = 0.4.
            source.volume       = volumeGroupSetting * _audioGroups[cueName].Volume;
            // Overrides within 0.01 of zero count as "no override" and the group's own pitch is
            // used.
            source.pitch        = (Math.Abs(pitchOverride) < 0.01f) ? _audioGroups[cueName].Pitch : pitchOverride;
            source.Play();
            _playingAudioSources.Add(new Pair<AudioSource, VolumeGroup>(source, _audioGroups[cueName].AudioGroup.VolumeGroup));

            return source;
        }

        public void SetVolume(VolumeGroup group, float volumeZeroToOne)
        {
            float newVolume = Mathf.Clamp01(volumeZeroToOne);
            // Indexing by (int)group requires VolumeGroup values to run from zero without gaps.
            _currentVolumeSettings[(int)group] = newVolume;

            // enumerate through all actively playing sources and change the interior of group to the newly requested target value
            foreach (Pair<AudioSource, VolumeGroup> pair in _playingAudioSources.Where(pair => pair.Second == group))
            {
                // Cue volume is found again by clip because only the source and group are stored.
                // The first group in that volume group holding the clip wins, and 1.0 is used if
                // none does.
                pair.First.volume = newVolume * GetCueVolume(pair.First, group);
            }

            if (group == VolumeGroup.Music && MonoSingleton<AudioMusicComponent>.Instance != null)
            {
                // Music counts as muted when its clamped volume is below 0.01.
                MonoSingleton<AudioMusicComponent>.Instance.Mute = (Math.Abs(newVolume) < 0.01f);
            }
        }

        private float GetCueVolume(AudioSource source, VolumeGroup group)
        {
            foreach (AudioRuntimeGroup runtimeGroup in _audioGroups.Values)
            {
                if (runtimeGroup.AudioGroup.VolumeGroup != group)
                {
                    continue;
                }

                for (int i = 0; i < runtimeGroup.NumClipsInGroup; ++i)
                {
                    if (source.clip == runtimeGroup.GetClipWithIndex(i))
                    {
                        return runtimeGroup.Volume;
                    }
                }
            }

            return 1.0f;
        }

        public void Update()
        {
            // Release unlooping played audio sources back to an inactive state
            for (int i = 0; i < _playingAudioSources.Count; )
            {
                // Looping sources keep playing and stay tracked here until something stops them.
                if (!_playingAudioSources[i].First.isPlaying)
                {
                    // Clear the clip pointer so that the old clip will get unloaded
                    AudioSource source  = _playingAudioSources[i].First;
                    source.clip         = null;
                    _audioSourcePool.Release(source);
                    _playingAudioSources.RemoveAt(i);
                }
                else
                {
                    // The index only advances when nothing was removed, since RemoveAt shifts the
                    // next entry into slot i.
                    ++i;
                }
            }
        }

        public bool IsPlaying(string cueName)
        {
            if (!_audioGroups.ContainsKey(cueName))
            {
                return(false);
            }

            // True if any tracked source, of any volume group, holds any clip of this cue's group.
            foreach (Pair<AudioSource, VolumeGroup> playingAudioSource in _playingAudioSources)
            {
                for(int i = 0; i < _audioGroups[cueName].NumClipsInGroup; ++i)
                {
                    // Look for the first instance of a playing clip that is in the audio group as the request, and return success, otherwise
                    // we fall through to the false case
                    if (playingAudioSource.First.clip == _audioGroups[cueName].GetClipWithIndex(i))
                    {
                        return(true);
                    }
                }
            }

            // No instance found
            return(false);
        }
    }
}
