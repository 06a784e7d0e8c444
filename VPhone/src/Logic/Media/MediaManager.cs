using System;
using System.Linq;
using System.IO;
using Ozeki.Media;
using Ozeki.VoIP;
using VPhone.ResourcesClasses;
using VPhone.Settings;

namespace VPhone.Logic.Media
{
    /// <summary>
    /// Klasa singleton zarządzająca urządzeniem multimedialnym takim jak: mikrofon, głośnik, urządzenia wykorzystywane podczas połączenia VoIP, itp.
    /// </summary>
    public class MediaManager : IDisposable
    {
        #region Prywatne zmienne
        /// <summary>
        /// Pole przechowujące abstrakcyjną klasę do połączeń audio w systemie Ozeki.
        /// </summary>
        private MediaConnector m_audioConnector;
        /// <summary>
        /// Klasa poprawiająca jakość podczas wysyłania danych głosowych. 
        /// </summary>
        private AudioQualityEnhancer _audioEnhancer;
        /// <summary>
        /// Klasa umożliwiająca wysyłanie danych audio przez wiele odbiorców.
        /// </summary>
        private AudioForwarder _microphoneMixer;
        /// <summary>
        /// Klasa umożliwiająca wysyłanie danych audio przez wiele odbiorców.
        /// </summary>
        private AudioForwarder _speakerMixer;
        /// <summary>
        /// Klasa umożliwiająca wysyłanie danych audio przez wiele odbiorców.
        /// </summary>
        private AudioForwarder _recordDataMixer;
        /// <summary>
        /// Klasa odpowiedzialna za przesyłanie danych audio podczas połączenia telefonicznego
        /// </summary>
        private PhoneCallAudioSender _phoneCallAudioSender;
        /// <summary>
        /// Klasa odpowiedzialna za odbieranie danych audio podczas połączenia telefonicznego.
        /// </summary>
        private PhoneCallAudioReceiver _phoneCallAudioReceiver;
        #endregion
        #region Prywatne pola
        /// <summary>
        /// Domyślny zarządca urządzeń multimedialnych.
        /// </summary>
        private static MediaManager s_default;
        /// <summary>
        /// Pole przechowujące mikrofon.
        /// </summary>
        private Microphone _microphone;
        /// <summary>
        /// Pole przechowujące głośnik.
        /// </summary>
        private Speaker _speaker;
        /// <summary>
        /// Pole przechowujące aktualny rejestrator danych.
        /// </summary>
        private MediaStreamReceiver _recorder;
        /// <summary>
        /// Pole przechowujące aktualny odtwarzacz dzwonka.
        /// </summary>
        private AudioStreamPlayback _ringPlayer;
        /// <summary>
        /// Pole przechowujące aktualny odtwarzacz sygnału po drugiej stronie.
        /// </summary>
        private AudioStreamPlayback _ringbackPlayer;
        /// <summary>
        /// Pole przechowujące aktualny odtwarzacz wiadomości głosowych.
        /// </summary>
        private AudioStreamPlayback _messagePlayer;
        /// <summary>
        /// Pole przechowujące aktualny odtwarzacz dźwięków podczas wprowadzania wartości.
        /// </summary>
        private DtmfEventWavePlayer _dtmfPlayer;
        #endregion
        /// <summary>
        /// Zdarzenie, które jest wywoływane podczas zmiany mikrofonu.
        /// </summary>
        public event EventHandler MicrophoneChanged;
        /// <summary>
        /// Zdarzenie, które jest wywoływane podczas zmiany głośnika.
        /// </summary>
        public event EventHandler SpeakerChanged;
        #region Właściwości
        /// <summary>
        /// Domyślny zarządca urządzeń multimedialnych.
        /// </summary>
        public static MediaManager Default => s_default ?? (s_default = new MediaManager());

        /// <summary>
        /// Aktualny mikrofon.
        /// </summary>
        public Microphone Microphone
        {
            get => _microphone;
            set
            {
                if (ReferenceEquals(Microphone, value))
                    return;

                if (Microphone != null)
                {
                    Destroy(Microphone);
                    LogManager.Log(this, string.Format(PhoneNames.Media_DeviceStopped, Microphone.DeviceInfo.ProductName), LogStatus.None);
                }

                _microphone = value;
                if (Microphone != null)
                {
                    try
                    {
                        m_audioConnector.Connect(_microphone, _audioEnhancer);
                        LogManager.Log(this, string.Format(PhoneNames.Media_DeviceStarted, Microphone.DeviceInfo.ProductName), LogStatus.None);
                    }
                    catch
                    {
                        Destroy(Microphone);
                        _microphone = null;
                        throw;
                    }
                }

                MicrophoneChanged?.Invoke(this, EventArgs.Empty);

                void Destroy(Microphone microphone)
                {
                    m_audioConnector.Disconnect(microphone, _audioEnhancer);

                    try
                    {
                        microphone.Stop();
                        microphone.Dispose();
                    }
                    catch { /* ignored */}
                }
            }
        }

        /// <summary>
        /// Aktualny głośnik.
        /// </summary>
        public Speaker Speaker
        {
            get => _speaker;
            set
            {
                if (ReferenceEquals(Speaker, value))
                    return;

                if (Speaker != null)
                {
                    Destroy(Speaker);
                    LogManager.Log(this, string.Format(PhoneNames.Media_DeviceStopped, Speaker.DeviceInfo.ProductName), LogStatus.None);
                }

                _speaker = value;
                if (Speaker != null)
                {
                    try
                    {
                        _audioEnhancer.SetEchoSource(_speaker);
                        m_audioConnector.Connect(_speakerMixer, _speaker);
                        LogManager.Log(this, string.Format(PhoneNames.Media_DeviceStarted, Speaker.DeviceInfo.ProductName), LogStatus.None);
                    }
                    catch
                    {
                        Destroy(Speaker);
                        _speaker = null;
                        throw;
                    }
                }

                SpeakerChanged?.Invoke(this, EventArgs.Empty);

                void Destroy(Speaker speaker)
                {
                    m_audioConnector.Disconnect(_speakerMixer, speaker);

                    try
                    {
                        speaker.Stop();
                        speaker.Dispose();
                    }
                    catch { /* ignored */}
                }
            }
        }
        /// <summary>
        /// Aktualny rejestrator danych.
        /// </summary>
        private MediaStreamReceiver Recorder
        {
            get => _recorder;
            set
            {
                if (ReferenceEquals(Recorder, value))
                    return;

                if (Recorder != null)
                    Destroy(Recorder);

                _recorder = value;
                if (Recorder != null)
                {
                    try
                    {
                        m_audioConnector.Connect(_recordDataMixer, _recorder);
                    }
                    catch
                    {
                        Destroy(Recorder);
                        _recorder = null;
                        throw;
                    }
                }

                void Destroy(MediaStreamReceiver recorder)
                {
                    m_audioConnector.Disconnect(_recordDataMixer, recorder);

                    try
                    {
                        recorder.Stop();
                        recorder.Dispose();
                    }
                    catch { /* ignored */}
                }
            }
        }

        /// <summary>
        /// Aktualny odtwarzacz dzwonka.
        /// </summary>
        private AudioStreamPlayback RingtonePlayer
        {
            get => _ringPlayer;
            set
            {
                if (ReferenceEquals(RingtonePlayer, value))
                    return;

                // Zapisujemy stan komunikatu, ponieważ wywołanie metody Destroy() spowoduje ustawienie stanu komunikatu na Stop
                var isRingtoneStreaming = false;
                if (RingtonePlayer != null)
                    isRingtoneStreaming = Destroy(RingtonePlayer);

                _ringPlayer = value;
                if (RingtonePlayer != null)
                {
                    try
                    {
                        m_audioConnector.Connect(_ringPlayer, _speakerMixer);
                        // Uruchamiamy odtwarzanie komunikatu, jeśli komunikat był wcześniej uruchomiony
                        if (isRingtoneStreaming)
                            RingtonePlayer.Start();
                    }
                    catch
                    {
                        Destroy(RingtonePlayer);
                        _ringPlayer = null;
                        throw;                       
                    }
                }
                
                bool Destroy(AudioStreamPlayback ringPlayer)
                {
                    // Zapisujemy stan komunikatu, ponieważ wywołanie metody Stop() spowoduje ustawienie stanu na false
                    bool isRingtoneStream = ringPlayer.IsStreaming;

                    m_audioConnector.Disconnect(_ringPlayer, _speakerMixer);

                    try
                    {
                        ringPlayer.Dispose();
                    }
                    catch { /* ignored */}

                    return isRingtoneStream;
                }
            }
        }

        /// <summary>
        /// Aktualny odtwarzacz sygnału po drugiej stronie.
        /// </summary>
        private AudioStreamPlayback RingbackPlayer
        {
            get => _ringbackPlayer;
            set
            {
                if (ReferenceEquals(RingbackPlayer, value))
                    return;

                // Zapisujemy stan komunikatu, ponieważ wywołanie metody Destroy() spowoduje ustawienie stanu komunikatu na Stop
                var isRingbackStreaming = false;
                if (RingbackPlayer != null)
                    isRingbackStreaming = Destroy(RingbackPlayer);

                _ringbackPlayer = value;
                if (RingbackPlayer != null)
                {
                    try
                    {
                        m_audioConnector.Connect(_ringbackPlayer, _speakerMixer);
                        // Uruchamiamy odtwarzanie komunikatu, jeśli komunikat był wcześniej uruchomiony
                        if (isRingbackStreaming)
                            RingbackPlayer.Start();
                    }
                    catch
                    {
                        Destroy(RingbackPlayer);
                        _ringbackPlayer = null;
                        throw;
                    }
                }
                
                bool Destroy(AudioStreamPlayback ringbackPlayer)
                {
                    // Zapisujemy stan komunikatu, ponieważ wywołanie metody Stop() spowoduje ustawienie stanu na false
                    bool isRingbackStream = ringbackPlayer.IsStreaming;

                    m_audioConnector.Disconnect(_ringbackPlayer, _speakerMixer);

                    try
                    {
                        ringbackPlayer.Dispose();
                    }
                    catch { /* ignored */}

                    return isRingbackStream;
                }
            }
        }

        /// <summary>
        /// Aktualny odtwarzacz wiadomości głosowych.
        /// </summary>
        private AudioStreamPlayback MessagePlayer
        {
            get => _messagePlayer;
            set
            {
                if (ReferenceEquals(MessagePlayer, value))
                    return;

                if (MessagePlayer != null)
                    Destroy(MessagePlayer);

                _messagePlayer = value;
                if (MessagePlayer != null)
                {
                    try
                    {
                        m_audioConnector.Connect(_messagePlayer, _speakerMixer);
                    }
                    catch
                    {
                        Destroy(MessagePlayer);
                        _messagePlayer = null;
                        throw;
                    }
                }
                
                void Destroy(AudioStreamPlayback messagePlayer)
                {
                    m_audioConnector.Disconnect(messagePlayer, _speakerMixer);

                    try
                    {
                        messagePlayer.Dispose();
                    }
                    catch { /* ignored */}
                }
            }
        }
        /// <summary>
        /// Aktualny odtwarzacz dźwięków podczas wprowadzania wartości.
        /// </summary>
        private DtmfEventWavePlayer DtmfPlayer
        {
            get => _dtmfPlayer;
            set
            {
                if (ReferenceEquals(DtmfPlayer, value))
                    return;

                if (DtmfPlayer != null)
                    Destroy(DtmfPlayer);

                _dtmfPlayer = value;
                if (DtmfPlayer != null)
                {
                    try
                    {
                        m_audioConnector.Connect(_dtmfPlayer, _speakerMixer);
                    }
                    catch
                    {
                        Destroy(DtmfPlayer);
                        _dtmfPlayer = null;
                        throw;
                    }
                }
                
                void Destroy(DtmfEventWavePlayer dtmfPlayer)
                {
                    m_audioConnector.Disconnect(_dtmfPlayer, _speakerMixer);

                    try
                    {
                        dtmfPlayer.Dispose();
                    }
                    catch { /* ignored */}
                }
            }
        }
        #endregion
        #region Konstruktor
        /// <summary>
        /// Tworzy nową instancję klasy <see cref="MediaManager"/>.
        /// </summary>
        private MediaManager()
        {
            m_audioConnector = new MediaConnector();

            if (Program.CanAccessVoip)
            {
                _audioEnhancer = new AudioQualityEnhancer(new AudioFormat());
                _microphoneMixer = new AudioForwarder();
                _recordDataMixer = new AudioForwarder();
                _speakerMixer = new AudioForwarder();
                _phoneCallAudioSender = new PhoneCallAudioSender();
                _phoneCallAudioReceiver = new PhoneCallAudioReceiver();

                // Łączenie urządzeń audio ze sobą
                m_audioConnector.Connect(_audioEnhancer, _microphoneMixer);
                m_audioConnector.Connect(_microphoneMixer, _recordDataMixer);
                m_audioConnector.Connect(_microphoneMixer, _phoneCallAudioSender);
                m_audioConnector.Connect(_phoneCallAudioReceiver, _speakerMixer);
                m_audioConnector.Connect(_phoneCallAudioReceiver, _recordDataMixer);

                try
                {
                    InitializeDefaultMicrophone();
                }
                catch (Exception e)
                {
                    LogManager.Log(this, e.Message, LogStatus.None);
                }

                try
                {
                    InitializeDefaultSpeaker();
                }
                catch (Exception e)
                {
                    LogManager.Log(this, e.Message, LogStatus.None);
                }
            }
        }
        #endregion
        #region Destruktor
        /// <summary>
        /// Końcowy symbol instancji klasy <see cref="MediaManager"/>.
        /// </summary>
        ~MediaManager()
        {
            // Zwalniania zasobów
            Dispose(false);
        }
        #endregion
        #region Połączenia z urządzeniami
        /// <summary>
        /// Łączy obiekt odpowiedzialny za przesyłanie danych audio podczas połączenia telefonicznego z aktualnym połączeniem VoIP.
        /// </summary>
        /// <param name="call">Aktualne połączenie VoIP.</param>
        public void AttachCall(IPhoneCall call)
        {
            _phoneCallAudioSender.AttachToCall(call);
            _phoneCallAudioReceiver.AttachToCall(call);
        }
        /// <summary>
        /// Odłącza obiekt odpowiedzialny za przesyłanie danych audio podczas połączenia telefonicznego od aktualnego połączenia VoIP.
        /// </summary>
        public void DetachCall()
        {
            _phoneCallAudioSender.Detach();
            _phoneCallAudioReceiver.Detach();
        }
        /// <summary>
        /// Łączy obiekt odpowiedzialny za przesyłanie danych audio podczas połączenia telefonicznego z połączeniem przychodzącym aktualnego połączenia VoIP.
        /// </summary>
        /// <param name="call">Połączenie przychodzące.</param>
        public void AttachMicrophoneWithCall(IPhoneCall call)
        {
            _phoneCallAudioSender.AttachToCall(call);
        }
        /// <summary>
        /// Odłącza obiekt odpowiedzialny za przesyłanie danych audio podczas połączenia telefonicznego od przychodzącego połączenia VoIP.
        /// </summary>
        public void DetachMicrophoneWithCall()
        {
            _phoneCallAudioSender.Detach();
        }
        #endregion
        #region Mikrofon i głośnik
        /// <summary>
        /// Uruchamia odbiór danych z mikrofonu.
        /// </summary>
        public void StartMicrophone()
        {
            try
            {
                Microphone?.Start();
            }
            catch (Exception)
            {
                Microphone = null;
            }
        }
        /// <summary>
        /// Uruchamia odbiór danych z głośnika.
        /// </summary>
        public void StartSpeakers()
        {
            try
            {
                Speaker?.Start();
            }
            catch (Exception)
            {
                Speaker = null;
            }
        }
        /// <summary>
        /// Uruchamia odbiór danych z mikrofonu i głośnika.
        /// </summary>
        public void StartMicrophoneSpeakers()
        {
            StartMicrophone();
            StartSpeakers();
        }
        /// <summary>
        /// Zatrzymuje odbiór danych z mikrofonu.
        /// </summary>
        public void StopMicrophone()
        {
            try
            {
                Microphone?.Stop();
            }
            catch (Exception)
            {
                Microphone = null;
            }
        }
        /// <summary>
        /// Zatrzymuje odbiór danych z głośnika.
        /// </summary>
        public void StopSpeakers()
        {
            try
            {
                Speaker?.Stop();
            }
            catch (Exception)
            {
                Speaker = null;
            }
        }
        /// <summary>
        /// Zatrzymuje odbiór danych z mikrofonu i głośnika.
        /// </summary>
        public void StopMicrophoneSpeakers()
        {
            StopMicrophone();
            StopSpeakers();
        }
        #endregion
        #region Rejestrator
        /// <summary>
        /// Uruchamia rejestrator głosu.
        /// </summary>
        public void StartRecord(int id, int counter)
        {
            var from = (int)(Math.Floor(id / 1000.0) * 1000);
            var to = (int)(Math.Ceiling(id / 1000.0) * 1000);
            var directory = Path.Combine(ApplicationInfo.RecordsDirectory, $"{from} - {to}");
            if (!Directory.Exists(directory))
                Directory.CreateDirectory(directory);

            Recorder = new WaveStreamRecorder(Path.Combine(directory, $"{id}_{counter}.wav"));
            Recorder.Start();
            LogManager.Log(this, "Rozpoczęto rejestrację rozmowy", LogStatus.None);
        }
        /// <summary>
        /// Zatrzymuje rejestrator głosu.
        /// </summary>
        public void StopRecord()
        {
            if (Recorder == null) 
                return;
            Recorder.Stop();
            Recorder = null;

            LogManager.Log(this, "Zakończono rejestrację rozmowy", LogStatus.None);
        }
        /// <summary>
        /// Wstrzymuje rejestrator głosu.
        /// </summary>
        public void PauseRecord()
        {
            Recorder?.Pause();
        }
        #endregion
        #region Dzwonek
        /// <summary>
        /// Uruchamia odtwarzacz dzwonka.
        /// </summary>
        public void StartRingtone(bool isActiveCall)
        {
            try
            {
                RingtonePlayer = new WaveStreamPlayback(MediaHelper.LoadMediaFile(isActiveCall? "beep" : "ring"), true, false);
            }
            catch (Exception e)
            {
                LogManager.Log(this, e.Message, LogStatus.None);
            }

            RingtonePlayer?.Start();
        }
        /// <summary>
        /// Zatrzymuje odtwarzacz dzwonka.
        /// </summary>
        public void StopRingtone()
        {
            RingtonePlayer?.Stop();
        }
        #endregion
        #region Sygnał po drugiej stronie
        /// <summary>
        /// Uruchamia odtwarzanie sygnału po drugiej stronie.
        /// </summary>
        public void StartRingback()
        {
            if (RingbackPlayer == null)
            {
                try
                {
                    RingbackPlayer = new WaveStreamPlayback(MediaHelper.LoadMediaFile("ringback"), true, false);
                }
                catch (Exception e)
                {
                    LogManager.Log(this, e.Message, LogStatus.None);
                }
            }

            RingbackPlayer?.Start();
        }
        /// <summary>
        /// Zatrzymuje odtwarzanie sygnału po drugiej stronie.
        /// </summary>
        public void StopRingback()
        {
            RingbackPlayer?.Stop();
        }
        #endregion
        #region Wiadomości głosowe
        /// <summary>
        /// Wykonuje komunikat dźwiękowy informujący o otrzymaniu wiadomości głosowej.
        /// </summary>
        public void PlayMessageSound()
        {
            if (MessagePlayer == null)
            {
                try
                {
                    MessagePlayer = new WaveStreamPlayback(MediaHelper.LoadMediaFile("message"), false, false);
                }
                catch (Exception e)
                {
                    LogManager.Log(this, e.Message, LogStatus.None);
                }
            }

            MessagePlayer?.Start();
        }
        #endregion
        #region Dźwięk wbudowany w połączenie
        /// <summary>
        /// Uruchamia dźwięki odtwarzane podczas wprowadzania wartości.
        /// </summary>
        /// <param name="signal"></param>
        public void StartDtmf(int signal)
        {
            if (DtmfPlayer == null)
            {
                try
                {
                    DtmfPlayer = new DtmfEventWavePlayer();
                }
                catch (Exception e)
                {
                    LogManager.Log(this, e.Message, LogStatus.None);
                }
            }

            DtmfPlayer?.Start(signal);
        }
        /// <summary>
        /// Zatrzymuje dźwięki odtwarzane podczas wprowadzania wartości.
        /// </summary>
        public void StopDtmf()
        {
            DtmfPlayer?.Stop();
        }

        #endregion
        #region Inicjalizacja
        /// <summary>
        /// Przypisuje domyślne wejście z mikrofonu.
        /// </summary>
        public void InitializeDefaultMicrophone()
        {
            Microphone = GetDefaultMicrophone();
        }
        /// <summary>
        /// Przypisuje domyślne wyjście głośnika.
        /// </summary>
        public void InitializeDefaultSpeaker()
        {
            Speaker = GetDefaultSpeaker();
        }
        
        private Microphone GetDefaultMicrophone()
        {
            var deviceId = ApplicationSettings.MicrophoneSettings.DeviceId;

            // Jeżeli mikrofon został wyłączony.
            if (deviceId == "null")
                return null;

            if (!string.IsNullOrEmpty(deviceId))
            {
                var devices = Microphone.GetDevices();
                if (devices.Any(d => d.DeviceID == deviceId))
                    return Microphone.GetDevice(devices.First(d => d.DeviceID == deviceId));
            }
            return Microphone.GetDefaultDevice();
        }
        private Speaker GetDefaultSpeaker()
        {
            var deviceId = ApplicationSettings.SpeakerSettings.DeviceId;

            // Jeżeli głośnik został wyłączony.
            if (deviceId == "null")
                return null;
            
            if (!string.IsNullOrEmpty(deviceId))
            {
                var devices = Speaker.GetDevices();
                if (devices.Any(d => d.DeviceID == deviceId))
                    return Speaker.GetDevice(devices.First(d => d.DeviceID == deviceId));
            }

            return Speaker.GetDefaultDevice(Environment.OSVersion.Version.Major >= 6 ? AudioApi.WaveIn : AudioApi.DirectSound);
        }
        #endregion
        #region IDisposable

        /// <summary>
        /// Wykonuje zdefiniowane aplikacji procedury związane ze zwalnianiem, zwalnianiem lub resetowaniem niezarządzanych zasobów.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Wykonuje zdefiniowane aplikacji dostosowane procedury związane ze zwalnianiem, zwalnianiem lub resetowaniem niezarządzanych zasobów.
        /// </summary>
        /// <param name="disposing">Określa, czy metoda została wywołana jawnie.</param>
        protected virtual void Dispose(bool disposing)
        {
            m_audioConnector.Disconnect(_audioEnhancer, _microphoneMixer);
            m_audioConnector.Disconnect(_microphoneMixer, _recordDataMixer);
            m_audioConnector.Disconnect(_microphoneMixer, _phoneCallAudioSender);
            m_audioConnector.Disconnect(_phoneCallAudioReceiver, _speakerMixer);
            m_audioConnector.Disconnect(_phoneCallAudioReceiver, _recordDataMixer);
            
            if (RingtonePlayer != null)
                RingtonePlayer = null;
            
            if (RingbackPlayer != null)
                RingbackPlayer = null;

            if (MessagePlayer != null)
                MessagePlayer = null;

            if (DtmfPlayer != null)
                DtmfPlayer = null;

            Recorder = null;
            Microphone = null;
            Speaker = null;

            if (_audioEnhancer != null)
            {
                try
                {
                    _audioEnhancer.Dispose();
                }
                finally
                {
                    _audioEnhancer = null;
                }
            }

            if (_phoneCallAudioSender != null)
            {
                try
                {
                    _phoneCallAudioSender.Dispose();
                }
                finally
                {
                    _phoneCallAudioSender = null;
                }
            }

            if (_phoneCallAudioReceiver != null)
            {
                try
                {
                    _phoneCallAudioReceiver.Dispose();
                }
                finally
                {
                    _phoneCallAudioReceiver = null;
                }
            }

            if (_microphoneMixer != null)
            {
                try
                {
                    _microphoneMixer.Dispose();
                }
                finally
                {
                    _microphoneMixer = null;
                }
            }

            if (_speakerMixer != null)
            {
                try
                {
                    _speakerMixer.Dispose();
                }
                finally
                {
                    _speakerMixer = null;
                }
            }

            if (_recordDataMixer != null)
            {
                try
                {
                    _recordDataMixer.Dispose();
                }
                finally
                {
                    _recordDataMixer = null;
                }
            }

            if (m_audioConnector != null)
            {
                try
                {
                    m_audioConnector.Dispose();
                }
                finally
                {
                    m_audioConnector = null;
                }
            }
        }
        #endregion
    }
}
