/*
 * Wraps the current audio output device for binding, with an abstract base that declares name,
 * availability, mute and volume. The speaker view model rebinds each time the media manager
 * reports a different speaker, and it pushes the saved volume and mute settings onto that device.
 * The setters write to both the device and the application settings, and they raise a change
 * notification only when the device's value actually differs.
 */
using VPhone.Framework.ComponentModel;
using VPhone.Logic.Media;
using VPhone.Settings;

namespace VPhone.ViewModels
{
	public abstract class DeviceViewModel : MyViewModelBase
	{
		public abstract string Name { get; }
		public abstract bool Available { get; }

		public abstract bool Muted { get; set; }
		public abstract float Volume { get; set; }
	}
    public class SpeakerViewModel : DeviceViewModel
    {
        Ozeki.Media.Speaker m_speaker;

		public override string Name => m_speaker?.DeviceInfo.ProductName;
        public override bool Available => m_speaker != null;

		public override float Volume
		{
			// Reads the saved setting rather than the device, so the shown volume stays the same
			// across a speaker change.
			get => VPhone.Settings.ApplicationSettings.SpeakerSettings.Volume;
			set
			{
				if (m_speaker.Volume != value)
				{
					m_speaker.Volume = value;
					VPhone.Settings.ApplicationSettings.SpeakerSettings.Volume = value;
					this.CallPropertyChanged(() => this.Volume);
				}
			}
		}
		public override bool Muted
		{
			get => m_speaker?.Muted ?? false;
			set
			{
				if (m_speaker.Muted != value)
				{
					m_speaker.Muted = value;
					VPhone.Settings.ApplicationSettings.SpeakerSettings.Muted = value;
					this.CallPropertyChanged(() => this.Muted);
				}
			}
		}

		public SpeakerViewModel()
        {
            MediaManager.Default.SpeakerChanged += (s, e) => BindSpeaker();
            BindSpeaker();
        }
        void BindSpeaker()
        {
            m_speaker = MediaManager.Default.Speaker;
            // Settings are applied only to an initialized device. Available is raised in every
            // case, because it depends only on whether a speaker exists.
            if (m_speaker != null && m_speaker.Initialized)
            {
                m_speaker.Volume = VPhone.Settings.ApplicationSettings.SpeakerSettings.Volume;
                m_speaker.Muted = VPhone.Settings.ApplicationSettings.SpeakerSettings.Muted;
            }
            this.CallPropertyChanged(() => this.Available);
        }
    }
}
