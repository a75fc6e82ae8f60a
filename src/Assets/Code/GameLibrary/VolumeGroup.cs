namespace LansaLix.Audio
{
    /// <summary>
    /// The channels whose volume the AudioSystem sets apart; each AudioGroup plays on one
    /// </summary>
    public enum VolumeGroup
    {
        Music,
        SoundEffect,
    }
}
