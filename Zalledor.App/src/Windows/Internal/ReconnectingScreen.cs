using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Zalledor.Data.DB;
using Zalledor.UI.Forms;

namespace Zalledor.App.Windows.Internal
{
    /// <summary>
    /// Okno informujące o rekonekcie.
    /// </summary>
    internal sealed class ReconnectingScreen : Form
    {
        #region Private fields

        // The screen thread's context (WPF's dispatcher is not implemented under Mono).
        private static SynchronizationContext s_dispatcher;
        private static ReconnectingScreen s_instance;
        private static Thread s_thread;
        private static readonly object s_sync = new object();

        private readonly System.Windows.Forms.Timer m_timer;
        private TimeSpan m_timeToReconnect;
        private int m_reconnectAttempt;

        private IContainer components;
        private Label label1;
        private Button B_Cancel;
        private Label L_Status;

        #endregion
        #region Constructor

        /// <summary>
        /// Tworzy nową instancję klasy <see cref="ReconnectingScreen"/>.
        /// </summary>
        public ReconnectingScreen()
        {
            InitializeComponent();

            Text = string.Format("{0} - {1}", AllarenAppInfo.ProductName, "Łączenie z bazą danych ...");

            m_timer = new System.Windows.Forms.Timer();
            m_timer.Interval = 500;
            m_timer.Tick += Timer_Tick;
            m_timer.Start();
        }

        #endregion
        #region Events

        private void Timer_Tick(object sender, EventArgs e)
        {
            m_timeToReconnect -= new TimeSpan(0, 0, 0, 0, m_timer.Interval);
            RefreshView();
        }
        private void RefreshView()
        {
            var countdown = m_timeToReconnect.TotalSeconds < 1 ? "Łączenie ..." : $"{(int)m_timeToReconnect.TotalSeconds}s";
            L_Status.Text = $"Próba {m_reconnectAttempt + 1}: {countdown}";
        }

        private void B_Cancel_Click(object sender, EventArgs e)
        {
            AllarenAppInfo.CloseApp(true, AllarenSessionEndReason.ManuallyOnReconnectScreen, "reconnection canceled");
        }

        #endregion

        public static void RegisterOnDbManager()
        {
            DbManager.Reconnecting += DbManager_Reconnecting;
            DbManager.Reconnected += DbManager_Reconnected;
        }

        #region DbManager events

        private static void DbManager_Reconnecting(object sender, DbLinkReconnectEventArgs e)
        {
            Action refreshForm = () =>
            {
                if (s_instance != null)
                {
                    s_instance.m_timeToReconnect = e.TimeToNextReconnect + new TimeSpan(0, 0, 1);
                    s_instance.m_reconnectAttempt = e.ReconnectAttempt;
                    s_instance.RefreshView();
                }
            };

            if (s_dispatcher != null)
                s_dispatcher.Post(x => refreshForm(), null);
            // Without a dispatcher while the screen's thread is on its way, the attempt is
            // dropped: the screen shows the attempt that started it until the next one comes.
            else if (s_thread == null)
            {
                var thread = new Thread(() =>
                {
                    using (s_instance = new ReconnectingScreen { TopMost = true, TopLevel = true })
                    {
                        refreshForm();
                        lock (s_sync)
                        {
                            // The link came back before the screen was shown: it is not shown.
                            if (s_thread != Thread.CurrentThread)
                                return;
                            s_dispatcher = new WindowsFormsSynchronizationContext();
                        }
                        s_instance.ShowDialog();
                    }
                });

                thread.SetApartmentState(ApartmentState.STA);
                thread.IsBackground = true;
                s_thread = thread;
                thread.Start();
            }
        }

        private static void DbManager_Reconnected(object sender, EventArgs e)
        {
            // The screen's thread is let go: one that has not yet taken its dispatcher does not show it.
            Thread thread;
            lock (s_sync)
            {
                thread = s_thread;
                s_thread = null;
            }
            if (s_dispatcher != null)
            {
                try
                {
                    // Sent, not posted: the caller goes on once the screen is gone (under Mono two
                    // threads drawing at once break its drawing library).
                    // ReSharper disable ConditionIsAlwaysTrueOrFalse
                    s_dispatcher.Send(x =>
                    {
                        if (s_instance != null)
                        {
                            try
                            {
                                // Closed, so that its ShowDialog returns (under Mono disposing
                                // a modal window leaves its loop running); disposed after it.
                                s_instance.Close();
                            }
                            catch
                            {
                                // ignored
                            }
                            finally
                            {
                                s_instance = null;
                            }
                        }
                    }, null);
                    // The screen's thread has ended (its form disposed) before the caller goes on:
                    // under Mono two threads ending and resuming their windows at once break its
                    // shared window list.
                    thread.Join();
                    // ReSharper restore ConditionIsAlwaysTrueOrFalse
                }
                catch
                {
                    // ignored
                }
                finally
                {
                    s_dispatcher = null;
                }
            }
            // A screen not shown: its thread too has ended before the caller goes on.
            else
                thread?.Join();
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
            var resources = new ComponentResourceManager(typeof(ReconnectingScreen));
            this.label1 = new Label();
            this.B_Cancel = new Button();
            this.L_Status = new Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.label1.Location = new Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new Size(350, 83);
            this.label1.TabIndex = 0;
            this.label1.Text = resources.GetString("label1.Text");
            this.label1.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // B_Cancel
            // 
            this.B_Cancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.B_Cancel.Location = new Point(228, 102);
            this.B_Cancel.Name = "B_Cancel";
            this.B_Cancel.Size = new Size(134, 23);
            this.B_Cancel.TabIndex = 1;
            this.B_Cancel.Text = "Anuluj i zamknij program";
            this.B_Cancel.UseVisualStyleBackColor = true;
            this.B_Cancel.Click += B_Cancel_Click;
            // 
            // L_Status
            // 
            this.L_Status.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.L_Status.Location = new Point(12, 107);
            this.L_Status.Name = "L_Status";
            this.L_Status.Size = new Size(210, 13);
            this.L_Status.TabIndex = 2;
            // 
            // ReconnectingScreen
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(374, 137);
            this.ControlBox = false;
            this.Controls.Add(this.L_Status);
            this.Controls.Add(this.B_Cancel);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ReconnectingScreen";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Łączenie z bazą danych ...";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
