// Stand-in for the ZK fingerprint reader's ActiveX host control (AxZKFPEngXControl.AxZKFPEngX),
// a device that is not here. It holds only the members that Zalledor.Services.Biometric (007)
// calls. There is no sensor: PlaceFinger plays a finger on it with the sample bytes the caller
// gives, raising OnImageReceived, OnFeatureInfo and then OnEnroll (while enrolling) or OnCapture,
// as the device would. An empty sample has no features (aQuality 1). Templates are the sample
// bytes; their string form is Base64, the same for engine versions 9 and 10. Two templates score
// the share of equal bytes at equal positions, 0-100. Enrolment keeps the first sample and
// succeeds when every later sample scores at least EnrollMatchScore against it. No image is
// received, so ImageWidth and ImageHeight stay 0; there are no lights or beeper for ControlSensor.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace AxZKFPEngXControl {
    public class IZKFPEngXEvents_OnEnrollEvent {
        public IZKFPEngXEvents_OnEnrollEvent(bool actionResult, object aTemplate) { this.actionResult = actionResult; this.aTemplate = aTemplate; }
        public bool actionResult;
        public object aTemplate;
    }

    public class IZKFPEngXEvents_OnCaptureEvent {
        public IZKFPEngXEvents_OnCaptureEvent(bool actionResult, object aTemplate) { this.actionResult = actionResult; this.aTemplate = aTemplate; }
        public bool actionResult;
        public object aTemplate;
    }

    public class IZKFPEngXEvents_OnFeatureInfoEvent {
        public IZKFPEngXEvents_OnFeatureInfoEvent(int aQuality) { this.aQuality = aQuality; }
        public int aQuality;
    }

    public class IZKFPEngXEvents_OnImageReceivedEvent {
        public IZKFPEngXEvents_OnImageReceivedEvent(bool aImageValid) { this.aImageValid = aImageValid; }
        public bool aImageValid;
    }

    public class AxZKFPEngX : Control, ISupportInitialize {
        public const int EnrollMatchScore = 50;

        private bool _engineOn;
        private int _nextCacheHandle;
        private readonly Dictionary<int, Dictionary<int, byte[]>> _caches = new Dictionary<int, Dictionary<int, byte[]>>();
        private readonly List<byte[]> _enrollSamples = new List<byte[]>();
        private byte[] _template = new byte[0];

        public event EventHandler<IZKFPEngXEvents_OnEnrollEvent> OnEnroll;
        public event EventHandler<IZKFPEngXEvents_OnCaptureEvent> OnCapture;
        public event EventHandler<IZKFPEngXEvents_OnFeatureInfoEvent> OnFeatureInfo;
        public event EventHandler<IZKFPEngXEvents_OnImageReceivedEvent> OnImageReceived;

        public string FPEngineVersion { get; set; } = "9";
        public string SensorSN { get { return _engineOn ? "STANDIN-0001" : ""; } }
        public int SensorCount { get { return _engineOn ? 1 : 0; } }
        public int SensorIndex { get { return 0; } }
        public int EnrollCount { get; set; } = 3;
        public int EnrollIndex { get; private set; }
        public bool IsRegister { get; private set; }
        public int LastQuality { get; private set; }
        public int ImageWidth { get { return 0; } }
        public int ImageHeight { get { return 0; } }

        public void BeginInit() { }
        public void EndInit() { }

        /// <summary>0 when the reader is ready.</summary>
        public int InitEngine() { _engineOn = true; return 0; }

        public void EndEngine() { CancelEnroll(); _engineOn = false; }

        public void BeginEnroll() {
            _enrollSamples.Clear();
            EnrollIndex = EnrollCount;
            IsRegister = true;
        }

        public void CancelEnroll() { _enrollSamples.Clear(); IsRegister = false; EnrollIndex = 0; }

        public string GetTemplateAsStringEx(string fpEngineVersion) { return Convert.ToBase64String(_template); }

        public int CreateFPCacheDBEx() {
            _caches.Add(++_nextCacheHandle, new Dictionary<int, byte[]>());
            return _nextCacheHandle;
        }

        public void FreeFPCacheDBEx(int fpcHandle) { _caches.Remove(fpcHandle); }

        /// <summary>1 when the template is added to the cache.</summary>
        public int AddRegTemplateStrToFPCacheDBEx(int fpcHandle, int fpid, string aTemplate, string aTemplate10) {
            Dictionary<int, byte[]> cache;
            if (!_caches.TryGetValue(fpcHandle, out cache)) return 0;
            cache[fpid] = Convert.FromBase64String(FPEngineVersion == "10" ? aTemplate10 : aTemplate);
            return 1;
        }

        /// <summary>
        /// Returns the id of the best-scoring template that reaches score (then set to its score), or -1.
        /// </summary>
        public int IdentificationInFPCacheDB(int fpcHandle, object pVerTemplate, ref int score, ref int processedFPNumber) {
            var sample = (byte[])pVerTemplate;
            int bestId = -1, bestScore = score - 1;
            processedFPNumber = 0;
            foreach (var entry in _caches[fpcHandle]) {
                processedFPNumber++;
                var s = Score(entry.Value, sample);
                if (s > bestScore) { bestScore = s; bestId = entry.Key; }
            }
            if (bestId != -1) score = bestScore;
            return bestId;
        }

        /// <summary>Lights and beeper (11 green, 12 red, 13 bell): the stand-in has none.</summary>
        public void ControlSensor(int code, int state) { }

        public void PrintImageAt(int hdc, int x, int y, int aWidth, int aHeight) { }

        /// <summary>The device's part: a finger is placed on the sensor and read as these sample bytes.</summary>
        public void PlaceFinger(byte[] sample, int quality = 100) {
            if (!_engineOn) return;
            LastQuality = quality;
            OnImageReceived?.Invoke(this, new IZKFPEngXEvents_OnImageReceivedEvent(true));
            var aQuality = sample.Length == 0 ? 1 : 0;
            OnFeatureInfo?.Invoke(this, new IZKFPEngXEvents_OnFeatureInfoEvent(aQuality));
            if (aQuality != 0) return;
            if (!IsRegister) {
                OnCapture?.Invoke(this, new IZKFPEngXEvents_OnCaptureEvent(true, sample));
                return;
            }
            _enrollSamples.Add(sample);
            if (--EnrollIndex > 0) return;
            var ok = _enrollSamples.TrueForAll(s => Score(_enrollSamples[0], s) >= EnrollMatchScore);
            _template = ok ? _enrollSamples[0] : new byte[0];
            IsRegister = false;
            OnEnroll?.Invoke(this, new IZKFPEngXEvents_OnEnrollEvent(ok, _template));
        }

        private static int Score(byte[] a, byte[] b) {
            var length = Math.Max(a.Length, b.Length);
            if (length == 0) return 0;
            var equal = 0;
            for (var i = 0; i < Math.Min(a.Length, b.Length); i++) if (a[i] == b[i]) equal++;
            return equal * 100 / length;
        }
    }
}
