// Plain stand-in for the Ozeki VoIP SIP SDK (Ozeki.Common, Ozeki.Media, Ozeki.VoIP), which is not
// served here. It holds only the types and members that VPhone calls, written from those
// callers, so that VPhone compiles and runs its non-VoIP paths. There is no SIP and no audio:
// - no audio devices exist: Microphone/Speaker.GetDevices() is empty and GetDefaultDevice() and
//   GetDevice() give null;
// - media handlers (mixers, players, recorder, DTMF player, call audio sender/receiver) are plain
//   objects: connecting, attaching, starting and stopping them has no effect beyond their own
//   state (a connector remembers its connections; a playback reports IsStreaming between Start and
//   Stop); nothing is played, recorded or sent, and no file is written;
// - a conference room never connects a call, so CallConnected/CallDisconnected are never raised;
// - LicenseManager.SetLicense accepts any licence and does nothing; nothing here checks one.
// VPhone keeps VoIP off (Program.CanAccessVoip is false), so only MediaManager's connector and
// message player are reached at run time.
using System;
using System.Collections.Generic;
using System.IO;

namespace Ozeki.Common
{
    /// <summary>Licence registry of the SDK. The stand-in accepts any licence and keeps nothing.</summary>
    public sealed class LicenseManager
    {
        private LicenseManager() { }

        public static LicenseManager Instance { get; } = new LicenseManager();

        /// <summary>Accepted and ignored: the stand-in has nothing to unlock.</summary>
        public void SetLicense(string licenseId, string licenseKey) { }
    }
}

namespace Ozeki.Media
{
    /// <summary>Event data carrying one item (e.g. the call that joined or left a conference).</summary>
    public class VoIPEventArgs<T> : EventArgs
    {
        public VoIPEventArgs(T item) { Item = item; }

        public T Item { get; }
    }

    /// <summary>Base of every element of the media graph. Holds no resources.</summary>
    public abstract class MediaHandler : IDisposable
    {
        private bool _disposed;

        public void Dispose()
        {
            if (_disposed)
                return;
            _disposed = true;
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) { }
    }

    /// <summary>
    /// Joins media handlers into a graph. The stand-in only remembers the pairs; no data flows.
    /// A pair with a missing end is not connected and is not an error.
    /// </summary>
    public class MediaConnector : IDisposable
    {
        private readonly List<KeyValuePair<MediaHandler, MediaHandler>> _connections = new List<KeyValuePair<MediaHandler, MediaHandler>>();

        public bool Connect(MediaHandler source, MediaHandler target)
        {
            if (source == null || target == null)
                return false;
            var pair = new KeyValuePair<MediaHandler, MediaHandler>(source, target);
            if (_connections.Contains(pair))
                return false;
            _connections.Add(pair);
            return true;
        }

        public bool Disconnect(MediaHandler source, MediaHandler target)
        {
            if (source == null || target == null)
                return false;
            return _connections.Remove(new KeyValuePair<MediaHandler, MediaHandler>(source, target));
        }

        public void Dispose()
        {
            _connections.Clear();
        }
    }

    /// <summary>Audio format description; the stand-in carries no format data.</summary>
    public class AudioFormat
    {
    }

    /// <summary>Audio APIs a device can be opened through.</summary>
    public enum AudioApi
    {
        WaveIn,
        DirectSound,
    }

    /// <summary>Description of an audio device.</summary>
    public class AudioDeviceInfo
    {
        internal AudioDeviceInfo(string deviceId, string productName)
        {
            DeviceID = deviceId;
            ProductName = productName;
        }

        public string DeviceID { get; }
        public string ProductName { get; }
    }

    /// <summary>Common part of the audio input and output devices. No device exists here.</summary>
    public abstract class AudioDevice : MediaHandler
    {
        internal AudioDevice(AudioDeviceInfo deviceInfo) { DeviceInfo = deviceInfo; }

        public AudioDeviceInfo DeviceInfo { get; }

        /// <summary>Always false: no device was opened.</summary>
        public bool Initialized => false;

        public void Start() { }
        public void Stop() { }

        internal static IList<AudioDeviceInfo> NoDevices => new AudioDeviceInfo[0];
    }

    /// <summary>Audio input device. The stand-in has none.</summary>
    public class Microphone : AudioDevice
    {
        private Microphone(AudioDeviceInfo deviceInfo) : base(deviceInfo) { }

        public static IList<AudioDeviceInfo> GetDevices() => NoDevices;

        /// <summary>Null: no device is here.</summary>
        public static Microphone GetDevice(AudioDeviceInfo deviceInfo) => null;

        /// <summary>Null: no device is here.</summary>
        public static Microphone GetDefaultDevice() => null;
    }

    /// <summary>Audio output device. The stand-in has none.</summary>
    public class Speaker : AudioDevice
    {
        private Speaker(AudioDeviceInfo deviceInfo) : base(deviceInfo) { }

        public float Volume { get; set; }
        public bool Muted { get; set; }

        public static IList<AudioDeviceInfo> GetDevices() => NoDevices;

        /// <summary>Null: no device is here.</summary>
        public static Speaker GetDevice(AudioDeviceInfo deviceInfo) => null;

        /// <summary>Null: no device is here.</summary>
        public static Speaker GetDefaultDevice(AudioApi api) => null;
    }

    /// <summary>Echo cancelling and noise filtering of the microphone signal; does nothing here.</summary>
    public class AudioQualityEnhancer : MediaHandler
    {
        public AudioQualityEnhancer(AudioFormat format) { }

        public void SetEchoSource(MediaHandler echoSource) { }
    }

    /// <summary>Passes one audio stream on to several receivers; passes nothing here.</summary>
    public class AudioForwarder : MediaHandler
    {
    }

    /// <summary>Receiver of a media stream (e.g. a recorder).</summary>
    public abstract class MediaStreamReceiver : MediaHandler
    {
        public virtual void Start() { }
        public virtual void Stop() { }
        public virtual void Pause() { }
    }

    /// <summary>Records the received audio to a wave file. No audio arrives here, so no file is written.</summary>
    public class WaveStreamRecorder : MediaStreamReceiver
    {
        public WaveStreamRecorder(string fileName) { }
    }

    /// <summary>Source playing audio into the graph.</summary>
    public abstract class AudioStreamPlayback : MediaHandler
    {
        public bool IsStreaming { get; private set; }

        public virtual void Start() { IsStreaming = true; }
        public virtual void Stop() { IsStreaming = false; }
    }

    /// <summary>Plays wave data, once or repeated. Nothing is heard here.</summary>
    public class WaveStreamPlayback : AudioStreamPlayback
    {
        private Stream _stream;
        private readonly bool _leaveOpen;

        public WaveStreamPlayback(Stream stream, bool repeat, bool leaveOpen)
        {
            _stream = stream;
            _leaveOpen = leaveOpen;
        }

        public WaveStreamPlayback(string fileName, bool repeat, bool leaveOpen)
        {
            _leaveOpen = leaveOpen;
        }

        protected override void Dispose(bool disposing)
        {
            Stop();
            if (!_leaveOpen)
                _stream?.Dispose();
            _stream = null;
        }
    }

    /// <summary>Plays the tone of a DTMF signal while it is held. Nothing is heard here.</summary>
    public class DtmfEventWavePlayer : MediaHandler
    {
        public void Start(int signal) { }
        public void Stop() { }
    }
}

namespace Ozeki.VoIP
{
    using Ozeki.Media;

    /// <summary>A call. No call is ever set up by the stand-in.</summary>
    public interface ICall
    {
    }

    /// <summary>A phone call of a phone line.</summary>
    public interface IPhoneCall : ICall
    {
    }

    /// <summary>States of a call.</summary>
    public enum CallState
    {
        /// <summary>Being set up; nothing has happened yet.</summary>
        Setup = 0,
        /// <summary>Ringing, before it is answered.</summary>
        Ringing,
        /// <summary>Put on hold before it was answered.</summary>
        EarlyHeld,
        /// <summary>Answered and talking.</summary>
        InCall,
        /// <summary>Answered and held while its conference is held.</summary>
        ConferenceHeld,
        /// <summary>Ended normally.</summary>
        Completed,
        /// <summary>Ended by a failure (e.g. it could not be set up).</summary>
        Error,
    }

    /// <summary>Groupings of <see cref="CallState"/>.</summary>
    public static class CallStateEx
    {
        /// <summary>Not answered yet, waiting for an answer.</summary>
        public static bool IsRinging(this CallState state) => state == CallState.Ringing || state == CallState.EarlyHeld;

        /// <summary>Answered and not ended (talking or held).</summary>
        public static bool IsInCall(this CallState state) => state == CallState.InCall || state == CallState.ConferenceHeld;

        /// <summary>Over, one way or another.</summary>
        public static bool IsCallEnded(this CallState state) => state == CallState.Completed || state == CallState.Error;
    }

    /// <summary>Registration states of a phone line.</summary>
    public enum RegState
    {
        NotRegistered = 0,
        RegistrationRequested,
        RegistrationSucceeded,
        Error,
    }

    /// <summary>Sends the audio it receives into a call; sends nothing here.</summary>
    public class PhoneCallAudioSender : MediaHandler
    {
        private IPhoneCall _call;

        public void AttachToCall(IPhoneCall call) { _call = call; }
        public void Detach() { _call = null; }
    }

    /// <summary>Passes on the audio of a call; receives nothing here.</summary>
    public class PhoneCallAudioReceiver : MediaHandler
    {
        private IPhoneCall _call;

        public void AttachToCall(IPhoneCall call) { _call = call; }
        public void Detach() { _call = null; }
    }

    /// <summary>
    /// Mixes several calls into one conference. With no SIP here no call ever connects, so calls
    /// added stay waiting and CallConnected/CallDisconnected are never raised.
    /// </summary>
    public class ConferenceRoom : IDisposable
    {
        private readonly List<ICall> _waiting = new List<ICall>();

        public event EventHandler<VoIPEventArgs<ICall>> CallConnected;
        public event EventHandler<VoIPEventArgs<ICall>> CallDisconnected;

        public void StartConferencing() { }
        public void StopConferencing() { }

        public void AddToConference(ICall call)
        {
            if (call != null && !_waiting.Contains(call))
                _waiting.Add(call);
        }

        public void RemoveFromConference(ICall call)
        {
            _waiting.Remove(call);
        }

        public void Dispose()
        {
            _waiting.Clear();
        }
    }
}
