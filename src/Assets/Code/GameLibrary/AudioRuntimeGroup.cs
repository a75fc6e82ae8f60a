namespace LansaLix.Audio
{
    using System;
    using System.Collections.Generic;

    using UnityEngine;
    /// <summary>
    /// Sample use - create a group for the form sound "AdjustHealth", which has different sounds needing to play for different health values
    /// Capable of calculating a random volume and pitch for you
    /// </summary>
    public class AudioRuntimeGroup : IDisposable
    {
        /// <summary>
        /// Creates a runtime group for an audio group that can be used to play from.  Provides some exposure to the runtime state if needed
        /// </summary>
        /// <param name="groupData"></param>
        public AudioRuntimeGroup(AudioGroup groupData)
        {
            AudioGroup  = groupData;
            
            foreach (AudioData data in groupData.AudioDefinitions)
            {
                _audioRuntimeObjects.Add(new AudioRuntimeObject(data));
            }
        }

        #region IDisposable Implementation
        /// <summary>
        /// Cleanup method
        /// </summary>
        public void Dispose()
        {
            foreach (AudioRuntimeObject ao in _audioRuntimeObjects)
            {
                ao.Dispose();
            }
            
            _audioRuntimeObjects.Clear();
        }
        #endregion

        public AudioGroup AudioGroup { get; private set; }

        /// <summary>
        /// Easy access for random volume,  Can be invoked repeatedly and get an evenly distributed range
        /// </summary>
        public float Volume
        {
            get
            {
                return(UnityEngine.Random.Range(AudioGroup.VolumeRangeMin, AudioGroup.VolumeRangeMax));
            }
        }

        /// <summary>
        /// Easy access to random pitch..  Can be invoked repeatedly and get an evenly distributed range
        /// </summary>
        public float Pitch
        {
            get
            {
                return(UnityEngine.Random.Range(AudioGroup.PitchRangeMin, AudioGroup.PitchRangeMax));
            }
        }

        public int NumClipsInGroup
        {
            get
            {
                return (_audioRuntimeObjects.Count);
            }
        }

        /// <summary>
        /// Returns the clip at the given index of this group, or null if the index is out of range
        /// </summary>
        /// <returns></returns>
        public AudioClip GetClipWithIndex(int index)
        {
            if (index < 0 || index >= _audioRuntimeObjects.Count)
            {
                return(null);
            }

            return(_audioRuntimeObjects[index].AudioClip);
        }

        /// <summary>
        /// AudioGroups contain a range of audio clips, so this easy method pulls a random clip from that range
        /// </summary>
        /// <returns></returns>
        public AudioClip GetRandomClip()
        {
            int randomIndex         = UnityEngine.Random.Range(0, _audioRuntimeObjects.Count);
            return(_audioRuntimeObjects[randomIndex].AudioClip);
        }

        private readonly List<AudioRuntimeObject> _audioRuntimeObjects = new List<AudioRuntimeObject>();
    }
}
