/*
 * A WinForms window built around one RegisteringIdentificatingCtrl that serves both enrolment and
 * identification, with every IDeviceBasic and IIdentificating member forwarded to that control.
 * The show methods of the two interfaces set IdentificatingAllowed and RegisteringAllowed before
 * display. SyncControls turns those flags and the connection state into button text, enablement,
 * visibility and the control's testing mode. The control's state-change event re-runs
 * SyncControls, and a finished registration is stored in the control and then reported through
 * OnRegisteringSuccessfull.
 */
using Zalledor.Services.Biometric.ZK;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zalledor.Services.Biometric.ZK.Forms
{
    internal partial class RegisteringIdentificatingForm : Form, IRegisteringForm, IIdentificatingForm
    {
        /// <summary>
        /// Both flags start true until one of the interface show methods narrows them; SyncControls
        /// runs once before the state-change subscription, so the buttons already match the control
        /// when events begin.
        /// </summary>
        public RegisteringIdentificatingForm()
        {
            InitializeComponent();
            RegisteringAllowed = true;
            IdentificatingAllowed = true;
            SyncControls();
            RegisterEvents();
        }

        private void RegisterEvents()
        {
            registeringCtrl1.OnStateChanged += registeringCtrl1_OnStateChanged;
        }

        void registeringCtrl1_OnStateChanged(object sender, EventArgs e) {
            SyncControls();
        }

        /// <summary>
        /// Called from Dispose so the control no longer holds a reference to this form's handler.
        /// </summary>
        private void UnregisterEvents() {
            registeringCtrl1.OnStateChanged -= registeringCtrl1_OnStateChanged;
        }

        /// <summary>
        /// Recomputes all button state from the flags, the connection and IDFor; it is the single
        /// place that re-enables buttons, so any state change must end here.
        /// </summary>
        private void SyncControls()
        {
            registerBttn.Text = Resources.Names.RegisteringIdentificatingForm_SyncControls_Rejestruj;
            connectBttn.Text = registeringCtrl1.IsConnected?Resources.Names.RegisteringIdentificatingForm_SyncControls_Rozlacz:Resources.Names.RegisteringIdentificatingForm_SyncControls_Polacz;
            // In registration-only mode the identify button keeps its place but carries the test
            // caption instead of the identification one.
            identifyBttn.Text = IdentificatingAllowed?Resources.Names.RegisteringIdentificatingForm_SyncControls_Identyfikacja:Resources.Names.RegisteringIdentificatingForm_SyncControls_Test;

            connectBttn.Enabled = true;
            // Setting IDFor does not resync by itself, so IDFor must be set before a show method
            // or a state change for the register button to become enabled.
            registerBttn.Enabled = registeringCtrl1.IsConnected && (this.IDFor!=null);
            identifyBttn.Enabled = registeringCtrl1.IsConnected;

            registerBttn.Visible = RegisteringAllowed;
            identifyBttn.Visible = IdentificatingAllowed||RegisteringAllowed;
            // Example: after IRegisteringForm.ShowDialog the flags are false and true, so
            // TestingMode is true until a registration starts; in identification mode, or with
            // both flags true, it is false.
            registeringCtrl1.TestingMode = !IdentificatingAllowed && RegisteringAllowed && !IsNowRegistration;
          
        }

        public event EventHandler<RegisteringSuccessfullEventArgs> OnRegisteringSuccessfull;

        /// <summary>
        /// Passing true disables every button; passing false goes back through SyncControls rather
        /// than just enabling, so visibility and IDFor rules still apply.
        /// </summary>
        private void EnableDisableCtrls(bool doDisable)
        {
            if (doDisable)
            {
                connectBttn.Enabled = false;
                registerBttn.Enabled = false;
                identifyBttn.Enabled = false;
            }
            else {
                SyncControls();
            }
        }

        /// <summary>
        /// Toggles the connection: buttons are disabled while the call runs and resynced
        /// afterwards, and any failure is shown to the user in a message box.
        /// </summary>
        private void connectBttn_Click(object sender, EventArgs e)
        {
            try
            {
                EnableDisableCtrls(true);
                if (registeringCtrl1.IsConnected)
                {
                    registeringCtrl1.DisconnectFromDevice();
                }
                else {
                    registeringCtrl1.ConnectToDevice();
                }
               
                EnableDisableCtrls(false);
            }
            catch (Exception ex)
            {                
                MessageBox.Show(ex.Message);
            }
        }

        private void registerBttn_Click(object sender, EventArgs e)
        {
            string id = IDFor;
            // This check sits outside the try, so the null-ID exception leaves the click handler
            // instead of being shown in a message box.
            if (id == null)
            {
                throw new ArgumentNullException(Resources.Names.RegisteringIdentificatingForm_button2_Click_Nie_podano_identyfikatora_dla_ktorego_ma_byc_rejestracja);
            }
            try
            {
                registeringCtrl1.StartRegistering(id, 3);
            }
            catch (Exception ex)
            {
                
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Unsuccessful registrations are ignored; a successful template is first registered with
        /// the control and only then are subscribers given the ID and template.
        /// </summary>
        private void registeringCtrl1_OnRegistrationFinished(object sender, RegistrationFinishedEventArgs e)
        {
            if (!e.Successed)
            {
                return;
            }
            //wyslij do klienta sygnal, ze dodano
            registeringCtrl1.RegisterTemplate(e.IDFor, e.FingerprintTemplate);
            if (OnRegisteringSuccessfull != null) {
                RegisteringSuccessfullEventArgs rv = new RegisteringSuccessfullEventArgs();
                rv.IDFor = e.IDFor;
                rv.FingerprintTemplate = e.FingerprintTemplate;
                OnRegisteringSuccessfull(this, rv);
            }
        }

        /// <summary>
        /// Starts identification whatever the mode; in registration-only mode this is the test run
        /// that IsNowTestingMode reports.
        /// </summary>
        private void identifyBttn_Click(object sender, EventArgs e)
        {
            try
            {
                registeringCtrl1.StartIdentificating();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }


        #region IRegisteringForm

        public string IDFor
        {
            get;
            set;
        }

        /// <summary>
        /// Handlers are attached directly to the control's event, so this form never raises it
        /// itself and removing a handler here removes it from the control.
        /// </summary>
        public event EventHandler<IdentificationEventArgs> OnIdentificatedSuccessfully
        {
            add {
                registeringCtrl1.OnIdentificatedSuccessfully += value;
            }
            remove {
                registeringCtrl1.OnIdentificatedSuccessfully -= value;
            }
        }

        public event EventHandler OnQualityBad
        {
            add {
                registeringCtrl1.OnQualityBad += value;
            }
            remove {
                registeringCtrl1.OnQualityBad -= value;
            }
        }

        public void RegisterTemplate(string idFor, ITemplate fingerprintTemplate)
        {
            registeringCtrl1.RegisterTemplate(idFor, fingerprintTemplate);
        }        

        public void StartIdentificating()
        {
            registeringCtrl1.StartIdentificating();
        }

        public void StopIdentificating()
        {
            registeringCtrl1.StopIdentificating();
        }

        public bool IsNowIdentificating
        {
            get {
                return registeringCtrl1.IsNowIdentificating;
            }
        }

        public bool IsNowRegistration
        {
            get {
                return registeringCtrl1.IsNowRegistration;
            }
        }

        /// <summary>
        /// True only when identification is running while identification is not allowed, e.g. the
        /// identify button was pressed after IRegisteringForm.ShowDialog.
        /// </summary>
        public bool IsNowTestingMode
        {
            get
            {
                return registeringCtrl1.IsNowIdentificating && !this.IdentificatingAllowed;
            }
        }

        /// <summary>
        /// Private setters: only the constructor and the interface show methods change these flags.
        /// </summary>
        public bool IdentificatingAllowed
        {
            get;
            private set;                    
        }

        public bool RegisteringAllowed
        {
            get;
            private set;
        }

        public ITemplate FindTemplate(string idFor)
        {
            return registeringCtrl1.FindTemplate(idFor);
        }


        /// <summary>
        /// Despite the name, the form is shown non-modally and OK is returned at once, without
        /// waiting for the user.
        /// </summary>
        System.Windows.Forms.DialogResult IRegisteringForm.ShowDialog()
        {
            IdentificatingAllowed = false;
            RegisteringAllowed = true;
            SyncControls();
            this.Show();
            
            return DialogResult.OK;
        }

        /// <summary>
        /// Modal variant: blocks until the form closes and returns its real dialog result.
        /// </summary>
        System.Windows.Forms.DialogResult IRegisteringForm.ShowModalDialog()
        {
            IdentificatingAllowed = false;
            RegisteringAllowed = true;
            SyncControls();
            return this.ShowDialog();
        }

        void IIdentificatingForm.Show()
        {
            IdentificatingAllowed = true;
            RegisteringAllowed = false;
            SyncControls();
            this.Show();
        }

        /// <summary>
        /// Runs the form for identification without a visible window: no border or taskbar entry, a
        /// 1x1 size placed at -1,-1, and it is hidden right after showing.
        /// </summary>
        void IIdentificatingForm.ShowHidden()
        {
            IdentificatingAllowed = true;
            RegisteringAllowed = false;
            SyncControls();
            this.ShowInTaskbar = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Size = new System.Drawing.Size(1, 1);
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Location = new System.Drawing.Point(-1,-1);
            
            // Load fires before the first display, so the form is hidden as it loads; Show is
            // still needed to create the form and its controls.
            this.Load += (s, e) => this.Hide();
            this.Show();
            
            
            this.Hide();
        }
        #endregion

        public void ConnectToDevice()
        {
            registeringCtrl1.ConnectToDevice();
        }

        public void DisconnectFromDevice()
        {
            registeringCtrl1.DisconnectFromDevice();
        }

        public bool IsConnected
        {
            get {
                return registeringCtrl1.IsConnected;
            }
        }

        public int SensorsCount
        {
            get {
                return registeringCtrl1.SensorsCount;
            }
        }

        public int SensorIndex
        {
            get {
                return registeringCtrl1.SensorIndex;
            }
        }

        public string SerialNo
        {
            get {
                return registeringCtrl1.SerialNo;
            }
        }
    }

}
