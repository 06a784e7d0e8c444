/*
 * Shows a top-most modal window, on its own STA background thread, that mirrors the app's active
 * shutdown countdown. A one-second timer re-reads the countdown each tick and closes the window
 * once it is missing or canceled. A static field holds the open window so that repeated show
 * requests restore it instead of opening another. The field is cleared when the handle is
 * destroyed.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Drawing;
using System.Windows.Forms;
using Zalledor.UI.Forms;

namespace Zalledor.App.Windows.Internal
{
    /// <summary>
    /// Okno informujące o zamykaniu programu.
    /// </summary>
    internal sealed class CountdownScreen : Form
    {
        #region Private fields

        /// <summary>
        /// Set on the dialog thread and read by any caller; null means no window is open.
        /// </summary>
        private static CountdownScreen s_instance;

        private IContainer components;
        private Label L_Message;
        private Button B_Exit;
        private Button B_Ok;
        private System.Windows.Forms.Timer T_Timer;

        #endregion
        #region Constructor

        /// <summary>
        /// Tworzy nową instancję klasy <see cref="CountdownScreen"/>.
        /// </summary>
        public CountdownScreen()
        {
            InitializeComponent();

            // No handle exists yet, so if there is no countdown, Close is skipped here and the
            // first timer tick closes the window instead.
            RefreshView();
        }

        #endregion
        #region Form

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The timer starts only after load, so every tick can call Close on a window that
            // already has a handle.
            T_Timer.Enabled = true;
        }

        #endregion
        #region Helpers

        private void RefreshView()
        {
            var countdown = App.Countdowns.AllarenAppCountdown.ActiveCountdown;
            if (countdown == null || countdown.Canceled)
            {
                if (IsHandleCreated)
                    Close();
                return;
            }

            L_Message.Text = countdown.Message;
            Text = countdown.CountdownString;
            // The exit button is visible only for the two countdown events listed; other events
            // offer just Ok.
            B_Exit.Visible = countdown.Event.In(Countdowns.AllarenAppCountdownEvent.RemoteDisconnectFromDatabase, Countdowns.AllarenAppCountdownEvent.AutoApplicationClose);
        }

        #endregion
        #region Events

        private void T_Timer_Tick(object sender, EventArgs e)
        {
            RefreshView();
        }
        private void B_Ok_Click(object sender, EventArgs e)
        {
            Close();
        }
        private void B_Exit_Click(object sender, EventArgs e)
        {
            AllarenAppInfo.CloseApp(true, AllarenSessionEndReason.ManuallyOnCloseCountdown, "closed during countdown");
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            // Clearing the field here lets the next TryShowDialog open a fresh window rather than
            // invoking on a destroyed one.
            s_instance = null;
            base.OnHandleDestroyed(e);
        }

        #endregion

        #region Public static methods

        /// <summary>
        /// Attempts to show the form as modal (and make it Top Most).
        /// </summary>
        public static void TryShowDialog()
        {
            // If the instance already exists, restore it on its own thread
            try
            {
                if (s_instance != null)
                {
                    // BeginInvoke runs the restore on the thread that owns the window; if the call
                    // throws, the exception is swallowed and a new window is opened below.
                    s_instance.BeginInvoke(new Action(() => s_instance.SafeRestore()));
                    return;
                }
            }
            catch
            {
                // ignored
            }

            var thread = new Thread(TryShowDialogCore);
            // WinForms dialogs need an STA thread, and a background thread does not keep the
            // process alive.
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
        }

        private static void TryShowDialogCore()
        {
            var form = new CountdownScreen { TopMost = true, TopLevel = true };
            s_instance = form;
            // ShowDialog runs this thread's message loop until the window closes.
            form.ShowDialog();
        }

        #endregion

        #region Designer

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.L_Message = new Label();
            this.B_Exit = new Button();
            this.B_Ok = new Button();
            this.T_Timer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // L_Message
            // 
            this.L_Message.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.L_Message.Location = new Point(12, 9);
            this.L_Message.Name = "L_Message";
            this.L_Message.Size = new Size(431, 143);
            this.L_Message.TabIndex = 0;
            this.L_Message.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // B_Exit
            // 
            this.B_Exit.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.B_Exit.Location = new Point(10, 162);
            this.B_Exit.Name = "B_Exit";
            this.B_Exit.Size = new Size(115, 23);
            this.B_Exit.TabIndex = 1;
            this.B_Exit.TabStop = false;
            this.B_Exit.Text = "Zamknij program";
            this.B_Exit.UseVisualStyleBackColor = true;
            this.B_Exit.Click += B_Exit_Click;
            // 
            // B_Ok
            // 
            this.B_Ok.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.B_Ok.Location = new Point(363, 162);
            this.B_Ok.Name = "B_Ok";
            this.B_Ok.Size = new Size(80, 23);
            this.B_Ok.TabIndex = 0;
            this.B_Ok.Text = "Ok";
            this.B_Ok.UseVisualStyleBackColor = true;
            this.B_Ok.Click += B_Ok_Click;
            // 
            // T_Timer
            // 
            this.T_Timer.Interval = 1000;
            this.T_Timer.Tick += T_Timer_Tick;
            // 
            // CountdownScreen
            // 
            this.AcceptButton = this.B_Ok;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(455, 197);
            this.ControlBox = false;
            this.Controls.Add(this.B_Ok);
            this.Controls.Add(this.B_Exit);
            this.Controls.Add(this.L_Message);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CountdownScreen";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "...";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
