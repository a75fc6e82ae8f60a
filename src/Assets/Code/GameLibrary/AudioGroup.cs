/*
 * Holds the settings for one named sound cue: its volume group, volume and pitch ranges, and the
 * clip definitions it can play from.
 */
namespace LansaLix.Audio
{
    using System.Collections.Generic;

    public class AudioGroup
    {
        public AudioGroup() {
            // Unset ranges stay at exactly 1.0.
            VolumeRangeMin      = VolumeRangeMax    = 1.0f;
            PitchRangeMin       = PitchRangeMax     = 1.0f;
        }

        public string CueName { get; set; }
        public VolumeGroup VolumeGroup { get; set; }

        public float VolumeRangeMin { get; set; }
        public float VolumeRangeMax { get; set; }

        public float PitchRangeMin { get; set; }
        public float PitchRangeMax { get; set; }

        public List<AudioData> AudioDefinitions = new List<AudioData>();
    }
}
