namespace LanroTec.Models
{
    /// <summary>Where audio is played: the loudspeaker or the earpiece.</summary>
    public enum SpeakerSettings
    {
        Speaker,
        Phone
    }
}
