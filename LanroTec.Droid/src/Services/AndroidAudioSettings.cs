/*
 * Switches Android audio output between the loudspeaker and the earpiece and keeps the current
 * choice in CurrentSpeaker. The constructor starts on the loudspeaker in normal mode. Each
 * ToggleSpeaker call flips both the stored setting and the AudioManager state together.
 */
using Android.App;
using Android.Content.PM;
using Android.Media;

using LanroTec.Models;
using LanroTec.Services;

namespace LanroTec.Droid.Services
{
	public class AndroidAudioSettings : IAudioSettings
	{
		public AndroidAudioSettings()
		{
			CurrentSpeaker = SpeakerSettings.Speaker;
			AudioManager am = (AudioManager)Application.Context.GetSystemService(Android.Content.Context.AudioService);
		
			am.Mode = Mode.Normal;
			am.SpeakerphoneOn = true;
		}
		public SpeakerSettings CurrentSpeaker { get; private set; }
		public void ToggleSpeaker()
		{
			AudioManager am = (AudioManager)Application.Context.GetSystemService(Android.Content.Context.AudioService);
			
			if (CurrentSpeaker == SpeakerSettings.Speaker)
			{
				CurrentSpeaker = SpeakerSettings.Phone;
				// Communication mode with speakerphone off gives call-style routing to the
				// earpiece.
				am.Mode = Mode.InCommunication;
				am.SpeakerphoneOn = false;
			} else
			{
				CurrentSpeaker = SpeakerSettings.Speaker;
				am.Mode = Mode.Normal;
				am.SpeakerphoneOn = true;
			}
		}
	}
}
