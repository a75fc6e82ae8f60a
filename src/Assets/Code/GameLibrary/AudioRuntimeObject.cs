namespace LansaLix.Audio
{
    using System;

    using UnityEngine;

    /// <summary>
    /// This is the internal datastructue after resources are loaded in from the AudioData.pdat file
    /// </summary>
    public class AudioRuntimeObject : IDisposable
    {
        /// <summary>
        /// Public method to expose the main audio clip in this object
        /// </summary>
        public AudioClip AudioClip      { get; private set; }

        /// <summary>
        /// AudioRuntimeObjects simply wrap the loaded UnityEngine.resource in an AudioClip object and maintain a bit of extra data associated with it
        /// </summary>
        /// <param name="audioDefinition"></param>
        public AudioRuntimeObject(AudioData audioDefinition)
        {
            // Load the audio clip from the Resources folder...  clips are indexed by their path from the Resources folder, not from their actual filename
            AudioClip     = Resources.Load(audioDefinition.AudioClipFilepath, typeof(AudioClip)) as AudioClip;
        }

        #region IDisposable Implementation
        /// <summary>
        /// Cleanup method
        /// </summary>
        public void Dispose()
        {
            if (AudioClip == null)
            {
                return;
            }

            // Destroy the unity resource cue so that it will get unloaded
            Resources.UnloadAsset(AudioClip);
            AudioClip = null;
        }
        #endregion
    }
}
