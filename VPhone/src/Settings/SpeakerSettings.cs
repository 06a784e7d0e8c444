/*
 * Serializable speaker settings, shaped like the microphone ones and defaulting to volume 1,
 * unmuted, with no device id.
 */
using System;

namespace VPhone.Settings
{
    [Serializable]
    public class SpeakerSettings
    {
        public string DeviceId { get; set; }
        public float Volume { get; set; }
        public bool Muted { get; set; }

        public SpeakerSettings()
        {
            Volume = 1;
            Muted = false;
        }
    }
}
