/*
 * Serializable microphone settings (device id, volume and mute state), defaulting to volume 1,
 * unmuted and no device id.
 */
using System;

namespace VPhone.Settings
{
    [Serializable]
    public class MicrophoneSettings
    {
        public string DeviceId { get; set; }
        public float Volume { get; set; }
        public bool Muted { get; set; }

        public MicrophoneSettings()
        {
            Volume = 1;
            Muted = false;
        }
    }
}
