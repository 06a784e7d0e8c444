/*
 * A UserControl hosting the ActiveX fingerprint engine control, wrapped in a ZKDevice that does
 * the device work; nearly every IDevice member and event simply forwards to that wrapper. After
 * ConnectToDevice it listens for captured images and repaints, drawing the latest image straight
 * onto its own device context. A counter tracks StartIdentificating calls not yet matched by
 * StopIdentificating, and the finalizer stops identification that many times.
 */
using AxZKFPEngXControl;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zalledor.Services.Biometric.ZK.Forms {
    internal partial class ZKDeviceCtrl : UserControl, IDevice
    {
        private ZKDevice m_device;
        /// <summary>
        /// Start calls minus Stop calls; it may go negative if Stop is called more often than
        /// Start.
        /// </summary>
        private int _identificatingCounter = 0;

        public ZKDeviceCtrl(){
            this.InitializeComponent();

            // Must follow InitializeComponent, which creates the axZK instance the wrapper is
            // built on.
            m_device = new ZKDevice(this.axZK);
        }

        /// <summary>
        /// Calls StopIdentificating until the counter reaches zero; with two unmatched starts it
        /// stops twice, and with zero or a negative count it does nothing.
        /// </summary>
        ~ZKDeviceCtrl() {
          while (_identificatingCounter>0) {
            this.StopIdentificating();
          }
        }

        /// <summary>
        /// The image-received handler is attached only after connecting; unsubscribing before
        /// subscribing keeps exactly one handler when ConnectToDevice is called repeatedly.
        /// </summary>
        public void ConnectToDevice()
        {
            this.m_device.ConnectToDevice();
            this.UnregisterEvents();
            this.RegisterEvents();
        }

        private void RegisterEvents()
        {
            this.m_device.RAWCtrl.OnImageReceived += RAWCtrl_OnImageReceived;
        }

        /// <summary>
        /// Also called from Dispose when disposing.
        /// </summary>
        private void UnregisterEvents() {
            this.m_device.RAWCtrl.OnImageReceived -= RAWCtrl_OnImageReceived;
        }

        /// <summary>
        /// Refresh invalidates and repaints immediately, so OnPaint draws the image that just
        /// arrived.
        /// </summary>
        void RAWCtrl_OnImageReceived(object sender, IZKFPEngXEvents_OnImageReceivedEvent e)
        {
            Refresh();
        }

        /// <summary>
        /// At run time the device image is painted instead of the base painting; in the designer
        /// only base painting runs.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (!this.DesignMode)
            {
                // The engine draws through a native device context passed as an Int32, so the
                // handle is taken from the Graphics for the duration of the draw.
                Int32 hdc = e.Graphics.GetHdc().ToInt32();
                int width = m_device.RAWCtrl.ImageWidth;
                int height = m_device.RAWCtrl.ImageHeight;
                // A zero width or height means no image has been captured yet, so nothing is
                // drawn.
                if (width != 0 && height != 0) {
                    m_device.RAWCtrl.PrintImageAt(hdc, 0, 0, width, height);
                }
                // The handle must be released before the Graphics object can be used again.
                e.Graphics.ReleaseHdc();

            }
            else
            {
                base.OnPaint(e);
            }
        }

        #region IDevice

        public event EventHandler<RegistrationStartedEventArgs> OnRegistrationStarted
        {
            add {
                m_device.OnRegistrationStarted += value;
            }
            remove {
                m_device.OnRegistrationStarted -= value;
            }
        }

        public event EventHandler<RegistrationPendingEventArgs> OnRegistrationPending
        {
            add {
                m_device.OnRegistrationPending += value;
            }
            remove {
                m_device.OnRegistrationPending -= value;
            }
        }

        public event EventHandler<RegistrationFinishedEventArgs> OnRegistrationFinished
        {
            add
            {
                m_device.OnRegistrationFinished += value;
            }
            remove {
                m_device.OnRegistrationFinished -= value;
            }
        }

        /// <summary>
        /// Not part of IDevice; the hosting form uses it to resync its buttons.
        /// </summary>
        public event EventHandler OnStateChanged
        {
            add {
                m_device.OnStateChanged += value;
            }
            remove
            {
                m_device.OnStateChanged -= value;
            }
        }

        public bool IsConnected
        {
            get { return m_device.IsConnected; }
        }

        public int SensorsCount
        {
            get { return m_device.SensorsCount; }
        }

        public int SensorIndex
        {
            get { return m_device.SensorIndex; }
        }

        public void StartRegistering(string idfor, int samplesCount = 3)
        {
            m_device.StartRegistering(idfor, samplesCount);
        }

        public void DisconnectFromDevice()
        {
            m_device.DisconnectFromDevice();
        }

        public void StopRegistering()
        {
            m_device.StopRegistering();
        }

        #endregion

        public void RegisterTemplate(string idFor, ITemplate template) {
            m_device.RegisterTemplate(idFor, template);
        }

        #region IIdentificating

        /// <summary>
        /// The counter is bumped before the device call, so it still counts the start if that call
        /// throws.
        /// </summary>
        public void StartIdentificating()
        {
           
            _identificatingCounter = _identificatingCounter + 1;
                m_device.StartIdentificating();
        }

        public void StopIdentificating()
        {
            _identificatingCounter = _identificatingCounter - 1;
                m_device.StopIdentificating();
        }
        
        public event EventHandler OnIdentificationStarted
        {
            add {
                m_device.OnIdentificationStarted += value;
            }
            remove {
                m_device.OnIdentificationStarted -= value;
            }
        }

        public event EventHandler OnIdentificationFinished
        {
            add {
                m_device.OnIdentificationFinished += value;
            }
            remove {
                m_device.OnIdentificationFinished -= value;
            }
        }
         

        public event EventHandler<IdentificationEventArgs> OnIdentificatedSuccessfully
        {
            add {
                m_device.OnIdentificatedSuccessfully += value;
            }
            remove {
                m_device.OnIdentificatedSuccessfully -= value;
            }
        }
        
        /// <summary>
        /// Calls made through IIdentificating land here; it does the same as the public
        /// RegisterTemplate.
        /// </summary>
        void IIdentificating.RegisterTemplate(string idFor, ITemplate fingerprintTemplate)
        {
            m_device.RegisterTemplate(idFor, fingerprintTemplate);
        }

        public event EventHandler OnQualityBad
        {
            add {
                m_device.OnQualityBad +=value;
            }
            remove
            {
                m_device.OnQualityBad -= value;
            }
        }
        #endregion

        public bool IsNowIdentificating
        {
            get { return m_device.IsNowIdentificating; }
        }

        public bool IsNowRegistration
        {
            get {
                return m_device.IsNowRegistration;
            }
        }

        public ITemplate FindTemplate(string idFor)
        {
            return m_device.FindTemplate(idFor);
        }

        public string SerialNo
        {
            get {
                return m_device.SerialNo;
            }
        }
    }
}
