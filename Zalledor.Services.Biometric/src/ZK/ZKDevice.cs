/*
 * Drives the fingerprint engine control through a four-state machine (NotConnected, Idle,
 * Registering, Identificating) and turns its feature, enrolment and capture callbacks into
 * registration and identification events. Templates are kept in a TemplatesDB that outlives
 * connections. While connected they are also added to an engine cache database whose integer IDs
 * FPDatabase maps back to idFor strings, and ConnectToDevice re-adds every cached template to the
 * new cache. _identificationStateCounter counts outstanding StartIdentificating calls, so a
 * registration can interrupt identification and TryToRestoreState resumes it afterwards, as does a
 * reconnect. LED and beep output goes through RaiseEvent, which does nothing while disconnected.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Zalledor.Services.Biometric.ZK.Internal;

namespace Zalledor.Services.Biometric.ZK
{
    public class ZKDevice : IDevice, IIdentificating, IDeviceBasic
    {
        protected enum eCurrentState
        {
            NotConnected = -1,
            Idle = 0,
            Registering,
            Identificating,
        }

        private AxZKFPEngXControl.AxZKFPEngX axZK;
        private bool m_eventsRegistered;
        private string m_registeringIDFor;
        private FPDatabase m_fpDatabase;
        private TemplatesDB m_templateDB;
        /// <summary>
        /// Number of StartIdentificating calls not yet matched by StopIdentificating, never below
        /// zero; identification ends only when it reaches zero, and the count is kept across
        /// registrations and disconnects so the state can be restored.
        /// </summary>
        private int _identificationStateCounter;
        private eCurrentState _currentState;

        public ZKDevice()
        {
            CommonInit(new AxZKFPEngXControl.AxZKFPEngX());
        }

        ~ZKDevice()
        {
            // Releases the engine cache and ends the engine if still connected, swallowing any
            // exception.
            try
            {
                DisconnectFromDevice();
            }
            catch (Exception)
            {
                return;
            }
        }

        internal ZKDevice(AxZKFPEngXControl.AxZKFPEngX ctrl)
        {
            CommonInit(ctrl);
        }

        private void CommonInit(AxZKFPEngXControl.AxZKFPEngX ctrl)
        {
            axZK = ctrl;
            // _currentState starts at its default, Idle, so this assignment is a real change and
            // goes through the OnStateChanged path; SensorIndex -1 marks that no sensor has been
            // read yet.
            CurrentState = eCurrentState.NotConnected;
            IsConnected = false;
            SensorIndex = -1;
            SensorsCount = 0;
            m_templateDB = new TemplatesDB();
        }

        internal AxZKFPEngXControl.AxZKFPEngX RAWCtrl
        {
            get { return axZK; }
        }


        public void ConnectToDevice()
        {
            // Repeated calls are ignored; a nonzero InitEngine result throws and leaves the device
            // NotConnected with nothing else changed.
            if (IsConnected) return;

            //Bez try to nie wyrzuca wyjatkow w przypadku nie znalezienia sterownika
            if (axZK.InitEngine() != 0)
            {
                throw new InvalidOperationException("Connecting to ZKDevice failed!");
            }
            axZK.FPEngineVersion = "10";

            //Utworz baze danych tymczasowych szablonow
            m_fpDatabase = new FPDatabase(axZK.CreateFPCacheDBEx());

            SensorsCount = axZK.SensorCount;
            SensorIndex = axZK.SensorIndex;
            SerialNo = axZK.SensorSN;
            // IsConnected must be true before RaiseEvent, which does nothing while disconnected,
            // and the cache database must exist before the template loop, because RegisterTemplate
            // adds to the engine only when m_fpDatabase is set.
            IsConnected = true;
            CurrentState = eCurrentState.Idle;
            RegisterEvents();
            RaiseEvent(eDeviceEvent.RedOn);

            //Jesli byly jakies templatki to je wlacz
            foreach (var item in m_templateDB.Templates.ToArray()) 
            {
                // The ToArray snapshot is required: RegisterTemplate writes back into
                // m_templateDB, removing and re-adding each key, which would invalidate a live
                // enumerator. Each template gets a fresh DBID in the new cache.
                RegisterTemplate(item.Key, item.Value);
            }

            // Resumes identification if StartIdentificating calls were still outstanding at the
            // last disconnect.
            TryToRestoreState(eCurrentState.NotConnected);
        }


        public void DisconnectFromDevice()
        {
            if (!IsConnected) return;

            // The cache database is released and dropped, so RegisterTemplate only caches locally
            // until the next connect.
            if (m_fpDatabase != null)
            {
                // ReSharper disable once PossibleNullReferenceException
                axZK.FreeFPCacheDBEx(m_fpDatabase.Handle);
                m_fpDatabase = null;
            }

            // These LED calls must come before IsConnected is cleared, because RaiseEvent ignores
            // calls once disconnected; _identificationStateCounter is left unchanged so the next
            // connect can resume identification.
            RaiseEvent(eDeviceEvent.RedOff);
            RaiseEvent(eDeviceEvent.GreenOff);
            axZK.EndEngine();
            IsConnected = false;
            CurrentState = eCurrentState.NotConnected;
        }



        private void RegisterEvents()
        {
            // Prevents subscribing the engine callbacks twice: ConnectToDevice runs this on every
            // connect, and nothing here detaches them.
            if (m_eventsRegistered) return;
            m_eventsRegistered = true;

            axZK.OnFeatureInfo += axZK_OnFeatureInfo;
            axZK.OnEnroll += axZK_OnEnroll;
            axZK.OnCapture += axZK_OnCapture;
        }


        public event EventHandler<RegistrationStartedEventArgs> OnRegistrationStarted;
        public event EventHandler<RegistrationPendingEventArgs> OnRegistrationPending;
        public event EventHandler<RegistrationFinishedEventArgs> OnRegistrationFinished;

        //Identification events
        public event EventHandler OnIdentificationStarted;
        public event EventHandler OnIdentificationFinished;
        public event EventHandler<IdentificationEventArgs> OnIdentificatedSuccessfully;

        public event EventHandler OnStateChanged;

        void axZK_OnEnroll(object sender, AxZKFPEngXControl.IZKFPEngXEvents_OnEnrollEvent e)
        {
            RegistrationFinishedEventArgs args = new RegistrationFinishedEventArgs();
            // IDFor is read before StopRegistering, which resets m_registeringIDFor to an empty
            // string.
            args.IDFor = m_registeringIDFor;
            if (!e.actionResult)
            {
                args.Successed = false;
            }
            else
            {
                args.Successed = true;

                //Set original template
                var fpMinVerStr = axZK.GetTemplateAsStringEx("9");
                var fpV10Str = axZK.GetTemplateAsStringEx("10");
                
                //get FP template for database
                if(fpMinVerStr.Length<=0)throw new Exception(Resources.Names.ZKDevice_axZK_OnEnroll_Blad_przy_rejestracji_dlugosc_szablonu_wynosi_0);
                // An empty template string in either version throws before StopRegistering and
                // before any handler runs.
                if(fpV10Str.Length<=0)throw new Exception(Resources.Names.ZKDevice_axZK_OnEnroll_Blad_przy_rejestracji_dlugosc_szablonu_v10_wynosi_0);
                args.FingerprintTemplate = new ZKFingerprintTemplate(fpMinVerStr, fpV10Str);
            }

            // Registration is stopped before handlers run so a handler may start a new operation.
            StopRegistering();

            try
            {
                // A handler exception is rethrown after StopRegistering; the call after the
                // handlers has an effect only if the state is Registering again at that point.
                if (OnRegistrationFinished != null) OnRegistrationFinished(this, args);
                StopRegistering();
            }
            catch (Exception)
            {
                StopRegistering();
                throw;
            }
        }

        void axZK_OnFeatureInfo(object sender, AxZKFPEngXControl.IZKFPEngXEvents_OnFeatureInfoEvent e)
        {
            if (CurrentState == eCurrentState.Registering)
            {
                RegistrationPendingEventArgs args = new RegistrationPendingEventArgs();
                // A quality code of zero counts as acceptable. triesLeft stays 0 unless the
                // control reports it is registering; with EnrollIndex 3 it becomes 2.
                args.QualityOK = e.aQuality == 0;
                args.triesLeft = 0;
                if (axZK.IsRegister)
                {
                    args.triesLeft = axZK.EnrollIndex - 1;
                }
                args.Quality = axZK.LastQuality;

                if (OnRegistrationPending != null) OnRegistrationPending(this, args);
            } else if (CurrentState == eCurrentState.Identificating)
            {
                //In identification case
                if (e.aQuality != 0)
                {
                    // During identification only a nonzero quality code is reported, as
                    // OnQualityBad with empty arguments; matching happens separately in
                    // axZK_OnCapture.
                    if(OnQualityBad!=null)OnQualityBad(this, new EventArgs());
                }
            }
        }

        public bool IsConnected { get; private set; }
        public int SensorsCount { get; private set; }
        public int SensorIndex { get; private set; }

        protected eCurrentState CurrentState
        {
            get { return _currentState; }
            private set
            {
                // OnStateChanged fires only on an actual change, so redundant assignments raise
                // nothing.
                if (_currentState != value)
                {
                    _currentState = value;
                    if(OnStateChanged!=null)OnStateChanged(this, new EventArgs());
                }
            }
        }

        

        public void StartRegistering(string idfor, int samplesCount = 3)
        {

            switch (CurrentState)
            {
                case eCurrentState.NotConnected:
                    throw new InvalidOperationException(Resources.Names.ZKDevice_StartRegistering_Nie_podlaczono_do_urzadzenia);
                case eCurrentState.Identificating:{
                    // Forcing the count to 1 makes StopIdentificating drop it to 0 and really
                    // return to Idle; the saved count is then put back so StopRegistering can
                    // later resume identification. Example: a count of 2 becomes 1, then 0 and
                    // Idle, then 2 again.
                    var counter = _identificationStateCounter;
                    _identificationStateCounter = 1;
                    StopIdentificating();
                    _identificationStateCounter = counter;
                    goto case eCurrentState.Idle;//Establish registration
                }
                case eCurrentState.Idle:
                case eCurrentState.Registering:
                    //re-setup registation
                    axZK.CancelEnroll();

                    //Procedure below is described in documentation on page 26 (1.7.6 OCX Enrolment sequence)
                    axZK.EnrollCount = samplesCount;
                    // CancelEnroll runs first and discards any enrolment in progress, so calling
                    // this while Registering restarts with the new idfor and sample count.
                    axZK.BeginEnroll();
                    m_registeringIDFor = idfor;
                    CurrentState = eCurrentState.Registering;

                    //Just now registed process starts
                    var args = new RegistrationStartedEventArgs();
                    // The started event reports the full samplesCount; later pending events report
                    // the engine's remaining count.
                    args.triesLeft = samplesCount;
                    
                    if(OnRegistrationStarted!=null)OnRegistrationStarted(this, args);
                    
                    break;
                default:
                    throw new InvalidOperationException(Resources.Names.ZKDevice_StartRegistering_Nie_mozna_rejestrowac_podczas_trwania_innej_operacji);
            }
        }

        

        public void StopRegistering()
        {


            // Does nothing outside Registering, so repeated calls are no-ops.
            if (CurrentState != eCurrentState.Registering) return;

            CurrentState = eCurrentState.Idle;

            m_registeringIDFor = "";
            axZK.CancelEnroll();
            // Passing Registering as the previous state lets TryToRestoreState resume
            // identification when the count is above zero.
            TryToRestoreState(eCurrentState.Registering);

            
        }

        public void RegisterTemplate(string idFor, ITemplate template)
        {
            var localTempl = template as ZKFingerprintTemplate;
            // Only templates created by this engine are accepted; any other ITemplate, or null,
            // throws.
            if (localTempl == null) throw new FingerPrintTemplateErrorException(Resources.Names.ZKDevice_RegisterTemplate_Bledny_obiekt_szablonu);

            if (m_fpDatabase != null)
            {
                var DBID = m_fpDatabase.NextDBID;
                // A result other than 1 throws, and the template is then not stored in
                // m_templateDB either. While disconnected the template is only cached, and it
                // reaches the engine on the next ConnectToDevice.
                if(axZK.AddRegTemplateStrToFPCacheDBEx(m_fpDatabase.Handle, DBID, localTempl.TemplateV9, localTempl.TemplateV10) != 1)
                {
                    throw new FingerPrintTemplateErrorException(Resources.Names.ZKDevice_RegisterTemplate_Blad_przy_dodawaniu_szablonu_do_bazy_danych_urzadzenia);
                }
                // Each call takes a new DBID, so registering an idFor again adds another engine
                // entry mapped to it, while m_templateDB keeps only the latest template.
                m_fpDatabase.AddData(DBID, idFor);
            }
            m_templateDB.RegisterTemplate(idFor, localTempl);//Zapisz do pamieci podrecznej
        }

        public void StartIdentificating()
        {
            switch (CurrentState)
            {
                case eCurrentState.NotConnected:
                    throw new InvalidOperationException(Resources.Names.ZKDevice_StartRegistering_Nie_podlaczono_do_urzadzenia);
                case eCurrentState.Registering:
                    // StopRegistering returns to Idle, and may already resume identification,
                    // before the Idle case counts this call.
                    StopRegistering();
                    goto case eCurrentState.Idle;
                case eCurrentState.Identificating:
                    // A nested start only raises the count, and each one needs its own
                    // StopIdentificating.
                    _identificationStateCounter++;
                    break;
                case eCurrentState.Idle:
                    _identificationStateCounter++;
                    CurrentState = eCurrentState.Identificating;
                    if (OnIdentificationStarted != null) OnIdentificationStarted(this, new EventArgs());
                    RaiseEvent(eDeviceEvent.GreenOn);
                    break;
                default:
                    throw new InvalidOperationException(
                        Resources.Names.
                            ZKDevice_StartRegistering_Nie_mozna_rejestrowac_podczas_trwania_innej_operacji);
            }

        }

        public void StopIdentificating()
        {
            
            if (CurrentState != eCurrentState.Identificating)
            {
                // Outside identification a stop still lowers the count, so a stop during
                // registration reduces or prevents the resumption that follows it.
                _identificationStateCounter = Math.Max(0, _identificationStateCounter - 1);
                return;
            }
            _identificationStateCounter = Math.Max(0, _identificationStateCounter - 1);
            // Example: after two starts the first stop leaves 1 and returns; the second reaches 0
            // and switches to Idle.
            if (_identificationStateCounter > 0) return;
            CurrentState = eCurrentState.Idle;
            RaiseEvent(eDeviceEvent.GreenOff);
            if (OnIdentificationFinished != null) OnIdentificationFinished(this, new EventArgs());//Change state to IDLE
            
        }

        //Przywroc stan do poprzedniego - jesli wczesniej byla identyfikacja
        private void TryToRestoreState(eCurrentState previousState)
        {
            // Called after leaving Registering or NotConnected; nothing happens when no start is
            // outstanding.
            if ((_identificationStateCounter > 0) && (previousState != eCurrentState.Identificating))//Wczesniej byl stan indetyfikacji, przywroc go
            {
                // StartIdentificating from Idle raises the counter, so the saved value is
                // restored so the count is kept whatever path it takes.
                var counter = _identificationStateCounter;
                StartIdentificating();
                _identificationStateCounter = counter;
            }
        }

        internal void RaiseEvent(eDeviceEvent eventToRaise)
        {
            // Every LED and beep request is skipped while disconnected.
            if (!IsConnected) return;

            switch (eventToRaise)
            {
                case eDeviceEvent.Beep:
                    {
                        axZK.ControlSensor(13, 1);//BELL_ON
                        axZK.ControlSensor(13, 0);//BELL_OFF
                        break;
                    }
                // Green and Red set and then clear their channel back to back, as Beep does with
                // code 13.
                case eDeviceEvent.Green:
                    {
                        RaiseEvent(eDeviceEvent.GreenOn);
                        RaiseEvent(eDeviceEvent.GreenOff);
                        break;
                    }
                // Each On case first clears the other colour, so these calls never leave both set.
                case eDeviceEvent.GreenOn:
                    {
                        RaiseEvent(eDeviceEvent.RedOff);
                        axZK.ControlSensor(11, 1);
                        break;
                    }
                case eDeviceEvent.GreenOff:
                    {
                        axZK.ControlSensor(11, 0);
                        break;
                    }
                case eDeviceEvent.Red:
                    {
                        RaiseEvent(eDeviceEvent.RedOn);
                        RaiseEvent(eDeviceEvent.RedOff);
                        break;
                    }
                case eDeviceEvent.RedOn:
                    {
                        RaiseEvent(eDeviceEvent.GreenOff);
                        axZK.ControlSensor(12, 1);
                        break;
                    }
                case eDeviceEvent.RedOff:
                    {
                        axZK.ControlSensor(12, 0);
                        break;
                    }
            }
        }

        void axZK_OnCapture(object sender, AxZKFPEngXControl.IZKFPEngXEvents_OnCaptureEvent e)
        {
            // Captures are ignored unless identifying, including those taken while registering.
            if (CurrentState != eCurrentState.Identificating) return;

            var score = 8;//Minimalny akceptowalny score
            var tmp = 0;
            // score goes in by reference as 8, and whatever the engine leaves in it is reported as
            // Score; a result of -1 ends here with no event.
            var searchRes = axZK.IdentificationInFPCacheDB(m_fpDatabase.Handle, e.aTemplate, ref score, ref tmp);
            if (searchRes == -1) return;//failed

            if (OnIdentificatedSuccessfully != null)
            {
                var args = new IdentificationEventArgs();
                args.Score = score ;
                // The returned DBID is mapped back to idFor; a DBID unknown to FPDatabase gives a
                // null IDFor.
                args.IDFor = m_fpDatabase.IDForByDBID(searchRes);
                OnIdentificatedSuccessfully(this, args); 
            }
        }

        public event EventHandler OnQualityBad;

        public bool IsNowIdentificating { get { return CurrentState == eCurrentState.Identificating; } }
        public bool IsNowRegistration { get { return CurrentState == eCurrentState.Registering; } }

        /// <summary>
        /// Reads the local cache, so it works while disconnected and returns null for an unknown
        /// idFor.
        /// </summary>
        public ITemplate FindTemplate(string idFor)
        {
            return m_templateDB.FindTemplate(idFor);
        }

        public string SerialNo { get; private set; }
    }
}
