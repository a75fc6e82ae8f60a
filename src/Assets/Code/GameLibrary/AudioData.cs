namespace LansaLix.Audio
{
    /// <summary>
    /// This is the class to be serialized into the Application/Data/AudioData.pdat file.
    /// </summary>
    public class AudioData
    {
        public string AudioClipFilepath { get; set; }

        public AudioData()
        {
        }
    }
}
