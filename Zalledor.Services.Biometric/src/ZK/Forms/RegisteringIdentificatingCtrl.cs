/*
 * A Windows Forms control that wraps a ZKDeviceCtrl with a status label below it and passes device
 * calls and several events straight through to it. Registration events are handled here to show
 * status text, and so are bad-quality and identification events. OnRegistrationFinished is raised
 * by this control itself, from the inner control's event, before the outcome text is shown. Status
 * messages set with auto-clear are wiped two seconds later on the UI thread unless a newer message
 * has been set in the meantime, which _counterFactory tracks. The inner control's handlers are
 * attached in the constructor and detached in Dispose.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Zalledor.Services.Biometric.ZK.Forms
{
    public class RegisteringIdentificatingCtrl : UserControl, IIdentificating, IDeviceBasic
    {
        /// <summary>
        /// Generation number for status messages: every SetStatusText call increments it, and a
        /// pending clear runs only if the number still matches the one it captured.
        /// </summary>
        private int _counterFactory;
        private IContainer components = null;
        private ZKDeviceCtrl zkDeviceCtrl;
        private TableLayoutPanel tableLayoutPanel1;
        private Label statusText;

        public RegisteringIdentificatingCtrl()
        {
            // Must run before RegisterEvents, which dereferences the zkDeviceCtrl created here;
            // RegisterEvents also ends by replacing the designer's placeholder label text.
            InitializeComponent();
            RegisterEvents();
            this.DoubleBuffered = true;
        }

        ~RegisteringIdentificatingCtrl()
        {
        }



        [Category("DeviceEvents")]
        public event EventHandler<RegistrationFinishedEventArgs> OnRegistrationFinished;

        /// <summary>
        /// Subscriptions go directly onto the inner control, so callers receive its sender and
        /// arguments, and this control's own handler for the same event runs as well.
        /// </summary>
        [Category("DeviceEvents")]
        public event EventHandler<IdentificationEventArgs> OnIdentificatedSuccessfully
        {
            add { zkDeviceCtrl.OnIdentificatedSuccessfully += value; }
            remove { zkDeviceCtrl.OnIdentificatedSuccessfully -= value; }
        }

        [Category("DeviceEvents")]
        public event EventHandler OnQualityBad
        {
            add { zkDeviceCtrl.OnQualityBad += value; }
            remove { zkDeviceCtrl.OnQualityBad -= value; }
        }

        [Category("DeviceEvents")]
        public event EventHandler OnStateChanged
        {
            add { zkDeviceCtrl.OnStateChanged += value; }
            remove { zkDeviceCtrl.OnStateChanged -= value; }
        }

        public void ConnectToDevice()
        {
            zkDeviceCtrl.ConnectToDevice();
        }

        private void RegisterEvents()
        {
            zkDeviceCtrl.OnRegistrationStarted += zkDeviceCtrl_OnRegistrationStarted;
            zkDeviceCtrl.OnRegistrationPending += zkDeviceCtrl_OnRegistrationPending;
            zkDeviceCtrl.OnRegistrationFinished += zkDeviceCtrl_OnRegistrationFinished;

            zkDeviceCtrl.OnQualityBad += zkDeviceCtrl_OnQualityBad;
            // This handler is detached in UnregisterEvents, like the others.
            zkDeviceCtrl.OnIdentificatedSuccessfully += zkDeviceCtrl_OnIdentificatedSuccessfully;
            ClearStatusText();
        }

        void zkDeviceCtrl_OnIdentificatedSuccessfully(object sender, IdentificationEventArgs e)
        {
            // Shows the match only when TestingMode is set; otherwise success reaches only
            // OnIdentificatedSuccessfully subscribers.
            if(TestingMode)SetStatusText(String.Format(Resources.Names.RegisteringIdentificatingCtrl_zkDeviceCtrl_OnIdentificatedSuccessfully_rozpoznano_prawdopodobienstwo, e.IDFor, e.Score));
        }

        // Detach events
        private void UnregisterEvents()
        {
            zkDeviceCtrl.OnRegistrationStarted -= zkDeviceCtrl_OnRegistrationStarted;
            zkDeviceCtrl.OnRegistrationPending -= zkDeviceCtrl_OnRegistrationPending;
            zkDeviceCtrl.OnRegistrationFinished -= zkDeviceCtrl_OnRegistrationFinished;

            zkDeviceCtrl.OnQualityBad -= zkDeviceCtrl_OnQualityBad;
            zkDeviceCtrl.OnIdentificatedSuccessfully -= zkDeviceCtrl_OnIdentificatedSuccessfully;
        }

        void zkDeviceCtrl_OnQualityBad(object sender, EventArgs e)
        {
            SetStatusText(String.Format(Resources.Names.RegisteringIdentificatingCtrl_zkDeviceCtrl_OnQualityBad_Niewystarczajaca_jakosc));
        }

        private void SetStatusText(string txt, bool withAutoClear = true)
        {
            if (withAutoClear)
            {
                statusText.Text = txt;
                StartClearEvent();
            }
            else
            {
                // Bumping the counter without starting a clear cancels any clear already pending,
                // so this message stays until something replaces it.
                _counterFactory++;
                statusText.Text = txt;
            }
        }

        private void ClearStatusText()
        {
            statusText.Text = "";
        }

        private void StartClearEvent()
        {
            // Example: message A sets the counter to 1 and message B, one second later, sets it to
            // 2; A's task wakes at two seconds, sees 2 and does nothing, and B's task clears the
            // label at three seconds.
            var cnt = ++_counterFactory;
            Task.Factory.StartNew(() =>
                {
                    System.Threading.Thread.Sleep(2000);
                    if (_counterFactory == cnt)
                    {
                        try
                        {
                            // The sleep runs on a thread-pool thread, so the label is changed
                            // through Invoke; the exceptions caught here are those Invoke raises
                            // once the control is disposed or has no handle, and the clear is then
                            // dropped.
                            this.Invoke(new MethodInvoker(ClearStatusText));//Wymagane zeby moc zmienic text z innego watku
                        }
                        catch (ObjectDisposedException)
                        {
                        }
                        catch (InvalidOperationException)
                        {
                        }
                    }
                });
        }

        void zkDeviceCtrl_OnRegistrationStarted(object sender, RegistrationStartedEventArgs e)
        {
            SetStatusText(String.Format(Resources.Names.RegisteringIdentificatingCtrl_zkDeviceCtrl_OnRegistrationStarted_Rejestracja_rozpoczeta_Przyloz_palec_0_razy, e.triesLeft));
        }

        void zkDeviceCtrl_OnRegistrationPending(object sender, RegistrationPendingEventArgs e)
        {
            // Poor quality gives an auto-clearing message and skips the progress text; when no
            // tries are left nothing is shown, leaving the finished handler to set the outcome.
            if (!e.QualityOK)
            {
                SetStatusText(Resources.Names.RegisteringIdentificatingCtrl_zkDeviceCtrl_OnRegistrationPending_Blad_przy_rejestracji_niewystarczajaca_jakosc);
                return;
            }
            if (e.triesLeft > 0)
            {
                SetStatusText(String.Format(Resources.Names.RegisteringIdentificatingCtrl_zkDeviceCtrl_OnRegistrationPending_Jakosc_0_Przyloz_palec_jeszcze_1_razy, e.Quality, e.triesLeft), false);
            }
        }

        void zkDeviceCtrl_OnRegistrationFinished(object sender, RegistrationFinishedEventArgs e)
        {
            try
            {
                // Subscribers run first; if one throws, its message is shown instead of the
                // success or failure text and the exception goes no further.
                if (OnRegistrationFinished != null) OnRegistrationFinished(sender, e);
            }
            catch (Exception ex)
            {
                SetStatusText(ex.Message);
                return;
            }
            if (!e.Successed)
            {
                SetStatusText(Resources.Names.RegisteringIdentificatingCtrl_zkDeviceCtrl_OnRegistrationPending_Blad_przy_rejestracji_niewystarczajaca_jakosc);
                return;
            }
            SetStatusText(Resources.Names.RegisteringIdentificatingCtrl_zkDeviceCtrl_OnRegistrationFinished_Rejestracja_OK);
        }

        public bool IsConnected { get { return zkDeviceCtrl.IsConnected; } }

        public int SensorsCount { get { return zkDeviceCtrl.SensorsCount; } }

        public int SensorIndex { get { return zkDeviceCtrl.SensorIndex; } }

        internal bool TestingMode { get; set; }

        #region IRegisteringForm Members

        public void StartRegistering(string idfor, int samplesCount = 3)
        {
            zkDeviceCtrl.StartRegistering(idfor, samplesCount);
        }

        public void DisconnectFromDevice()
        {
            zkDeviceCtrl.DisconnectFromDevice();
        }

        public void RegisterTemplate(string idFor, ITemplate template)
        {
            zkDeviceCtrl.RegisterTemplate(idFor, template);
        }

        public void StartIdentificating()
        {
            zkDeviceCtrl.StartIdentificating();
            // Set without auto-clear so it stays up while identifying, until StopIdentificating
            // clears it or another message replaces it.
            SetStatusText(Resources.Names.RegisteringIdentificatingCtrl_StartIdentificating_Identyfikacja_rozpoczeta, false);
        }

        public void StopIdentificating()
        {
            zkDeviceCtrl.StopIdentificating();
            ClearStatusText();
        }

        public bool IsNowIdentificating
        {
            get { return zkDeviceCtrl.IsNowIdentificating; }
        }

        public bool IsNowRegistration
        {
            get { return zkDeviceCtrl.IsNowRegistration; }
        }

        public ITemplate FindTemplate(string idFor)
        {
            return zkDeviceCtrl.FindTemplate(idFor);
        }

        public string SerialNo
        {
            get { return zkDeviceCtrl.SerialNo; }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            // Handlers are detached from the inner control only on the disposing path, before the
            // child components and the base control are disposed.
            if (disposing)
            {
                UnregisterEvents();
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: a one-column table with the device control in the top row, taking about
        /// 93 percent of the height, and the status label in the bottom row.
        /// </summary>
        private void InitializeComponent()
        {
            this.zkDeviceCtrl = new ZKDeviceCtrl();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.statusText = new Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // zkDeviceCtrl
            this.zkDeviceCtrl.Dock = DockStyle.Fill;
            this.zkDeviceCtrl.Location = new Point(3, 3);
            this.zkDeviceCtrl.Name = "zkDeviceCtrl";
            this.zkDeviceCtrl.Size = new Size(257, 230);
            this.zkDeviceCtrl.TabIndex = 0;
            // tableLayoutPanel1
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel1.Controls.Add(this.zkDeviceCtrl, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.statusText, 0, 1);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 93.30708F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 6.692914F));
            this.tableLayoutPanel1.Size = new Size(263, 254);
            this.tableLayoutPanel1.TabIndex = 1;
            // statusText
            this.statusText.AutoSize = true;
            this.statusText.Dock = DockStyle.Fill;
            this.statusText.Location = new Point(3, 236);
            this.statusText.Name = "statusText";
            this.statusText.Size = new Size(257, 18);
            this.statusText.TabIndex = 1;
            this.statusText.Text = "label1";
            // RegisteringCtrl
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "RegisteringCtrl";
            this.Size = new Size(263, 254);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
