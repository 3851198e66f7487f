using LanroTec.Models;

namespace LanroTec.Services
{
    /// <summary>
    /// Audio routing of the platform, registered by the platform project.
    /// </summary>
    public interface IAudioSettings
    {
        SpeakerSettings CurrentSpeaker { get; }
        void ToggleSpeaker();
    }
}
