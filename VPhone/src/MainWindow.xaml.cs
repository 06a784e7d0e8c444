/*
 * Shows a phone panel and a data panel side by side in a grid, and mirrors application status into
 * the window title and a tray NotifyIcon, animating the icon when the status supplies several
 * frames. The constructor wires window events that save position, size and the topmost choice into
 * ApplicationSettings.WindowSettings, builds the tray menu, and subscribes to VoIP and status
 * events, moving each handler onto the UI thread with Dispatcher.Invoke. Every close goes through
 * OnClosing: in tray mode it only minimizes unless CloseWindow set m_forceClose first, while in
 * taskbar mode the user is asked. After Loaded, a background task periodically refreshes employees
 * and checks chat.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using VPhone.Framework.Extensions;
using VPhone.Framework.Forms;
using VPhone.Resources;
using VPhone.ResourcesClasses;
using VPhone.Settings;
using VPhone.Views;
using Forms = System.Windows.Forms;

namespace VPhone
{
    public partial class MainWindow : Window, IMainWindow
    {
        #region Fields

        /// <summary>
        /// Set only by CloseWindow and read by OnClosing in tray mode, so the window really closes
        /// there instead of minimizing.
        /// </summary>
        private bool m_forceClose;
        private Forms.NotifyIcon m_ni;
        /// <summary>
        /// Non-null exactly while the tray icon animation runs; RefreshApplicationStatus uses null
        /// to mean "not animating".
        /// </summary>
        private DispatcherTimer m_ni_dispatcherTimer;
        /// <summary>
        /// Incremented before each use and reduced modulo the current set length, so it can grow
        /// past the set size.
        /// </summary>
        private int m_ni_IconIndex;

        #endregion

        #region Ctor

        public MainWindow()
        {
            InitializeComponent();

            Loaded += MainWindow_Loaded;
            Deactivated += MainWindow_Deactivated;
            SizeChanged += MainWindow_SizeChanged;
            LocationChanged += MainWindow_LocationChanged;
            StateChanged += MainWindow_StateChanged;

            Title = ApplicationStatus.TitleStatus;

            // In taskbar mode the window starts minimized; in tray mode ShowInTaskbar is false and
            // the tray icon stands in for it.
            if (ApplicationInfo.NotUseTrayMode)
                WindowState = WindowState.Minimized;

            ShowInTaskbar = ApplicationInfo.NotUseTrayMode;

            m_ni = new Forms.NotifyIcon
            {
                Icon = Icons.allaren_icon,
                Visible = true,
            };
            m_ni.MouseClick += NotifyIcon_MouseClick;
            // Cut with an ellipsis to stay within the tooltip length that NotifyIcon.Text accepts.
            m_ni.Text = ApplicationStatus.NotifyIconStatus.EllipsisTo(63);
            m_ni.Visible = !ApplicationInfo.NotUseTrayMode;

            var contextMenuStrip = m_ni.ContextMenuStrip = new Forms.ContextMenuStrip();
            contextMenuStrip.Items.Add("Pokaż", null, (s, e) => { RestoreWindow(); });
            contextMenuStrip.Items.Add("Maksymalizuj", null, (s, e) => { WindowState = WindowState.Maximized; });
            // The check image doubles as the toggle state, because TopMost_Click decides by
            // whether Image is null.
            contextMenuStrip.Items.Add("Zawsze na wierzchu", ApplicationSettings.WindowSettings.TopMost ? Icons.check_24x24 : null, TopMost_Click);
            contextMenuStrip.Items.Add(new Forms.ToolStripSeparator());
            contextMenuStrip.Items.Add("Zakończ", null, (s, e) => { CloseWindow(); });

            if (Program.CanAccessChat)
            {
                // Balloons come from RefreshApplicationStatus, so clicking one leads to the chat
                // page.
                m_ni.BalloonTipClicked += (s, e) => GoToPage(ViewPageType.Chat, null);
            }

            // The event can be raised off the UI thread, so the panel refresh is marshalled onto
            // the dispatcher.
            Program.VoipStatusChanged += (s, e) => Dispatcher.Invoke((Action)RefreshVoipPanel);
            RefreshVoipPanel();

            RefreshDataPanelPanel();

            // A saved height of zero means no geometry has been stored yet, so the XAML defaults
            // stay; width is set later by RefreshDataPanelPanel.
            if (ApplicationSettings.WindowSettings.Size.Height != 0)
            {
                Left = ApplicationSettings.WindowSettings.Left;
                Top = ApplicationSettings.WindowSettings.Top;
                Height = ApplicationSettings.WindowSettings.Size.Height;
            }

            ApplicationStatus.StatusChanged += (s, e) => Dispatcher.Invoke((Action)RefreshApplicationStatus);
        }

        #endregion

        #region Event handlers

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            RefreshApplicationStatus();

            // Allow to check chat messages every 20s

            if (!Program.CanAccessChat) return;

            // Runs only when chat access exists and loops for the window's lifetime, sleeping 20 s
            // per round; employees refresh every round even when chat is disabled.
            var checkForNewMessagesTask = new Task(() =>
            {
                while (true)
                {
                    // Wait
                    Thread.Sleep(20000);

                    Program.AllarenData.RefreshEmployees(false);
                    if (Program.ChatEnabled)
                    {
                        Program.Chat.CheckForNewMessages();
                    }
                }
            });
            checkForNewMessagesTask.Start();
        }

        private void RefreshApplicationStatus()
        {
            Title = ApplicationStatus.TitleStatus;
            m_ni.Text = ApplicationStatus.NotifyIconStatus.EllipsisTo(63);

            var balloonTipStatus = ApplicationStatus.BalloonTipStatus;
            // After showing, the balloon is marked as shown so the next status refresh does not
            // show it again.
            if (!string.IsNullOrWhiteSpace(balloonTipStatus))
            {
                m_ni.ShowBalloonTip(1200000, "Chat", balloonTipStatus, Forms.ToolTipIcon.None);
                ApplicationStatus.MarkBalloonTipStatusAsShown();
            }

            // A set of one frame means a static icon; more frames mean animation.
            var iconAnimationSetCount = ApplicationStatus.IconAnimationSet.Length;

            // Stop animation
            if (iconAnimationSetCount == 1)
            {
                if (m_ni_dispatcherTimer != null)
                {
                    m_ni_dispatcherTimer.Stop();
                    m_ni_dispatcherTimer = null;

                    // Redraws once more so the single new frame replaces the last animation frame:
                    // with length 1, any index % 1 is 0.
                    RefreshApplicationStatusIcon();
                }
            }

            // Start animation
            else if (m_ni_dispatcherTimer == null)
            {
                m_ni_IconIndex = 0;
                m_ni_dispatcherTimer = new DispatcherTimer();
                m_ni_dispatcherTimer.Tick += (s, e) => RefreshApplicationStatusIcon();
                // 1500 ms is split among the frames, so one cycle lasts about 1.5 s: 3 frames give
                // 500 ms, while 7 give 214 ms after integer truncation.
                m_ni_dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, (int)(1500 / iconAnimationSetCount));
                m_ni_dispatcherTimer.Start();

                // The timer is created only when none exists, so later status changes keep the old
                // interval but still draw frames from the current set.
                RefreshApplicationStatusIcon();
            }
        }
        private void RefreshApplicationStatusIcon()
        {
            var iconSet = ApplicationStatus.IconAnimationSet;
            // Pre-increment means the first frame after a reset is index 1, e.g. with 3 frames the
            // order is 1, 2, 0, 1.
            m_ni.Icon = iconSet[++m_ni_IconIndex % iconSet.Length];
        }

        #endregion

        #region Functions

        public void GoToPage(ViewPageType page, object parameter)
        {
            // Marshalled onto the dispatcher, so other threads such as the balloon click handler
            // can call it.
            Dispatcher.Invoke((Action)(() =>
            {
                DPV_Tabs.GoToPage(page, parameter);
                RestoreWindow();
            }));
        }

        public void RestoreWindow()
        {
            Dispatcher.Invoke((Action)(() =>
            {
                Show();
                // Leaving Minimized fires StateChanged, which makes a collapsed tray-mode window
                // visible again.
                if (WindowState == WindowState.Minimized)
                    WindowState = WindowState.Normal;
                Activate();
            }));
        }

        #endregion

        #region Event handlers

        private void MainWindow_Deactivated(object sender, EventArgs e)
        {
            if (!(sender is Window window))
                return;

            // Reapplies the saved topmost choice when focus is lost, which is how a toggle from
            // the tray menu takes effect.
            window.Topmost = ApplicationSettings.WindowSettings.TopMost;
        }
        private void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Saved only while the data panel is expanded, so the fixed 316-wide collapsed size
            // never overwrites the full width RefreshDataPanelPanel restores.
            if (!ApplicationSettings.WindowSettings.HideFullPanel)
                ApplicationSettings.WindowSettings.Size = e.NewSize;
        }
        private void MainWindow_LocationChanged(object sender, EventArgs e)
        {
            ApplicationSettings.WindowSettings.Left = Left;
            ApplicationSettings.WindowSettings.Top = Top;
        }
        private void MainWindow_StateChanged(object sender, EventArgs e)
        {
            if (WindowState == WindowState.Minimized)
            {
                // RestoreBounds is saved because the normal-state position is the one to reopen
                // at, not the minimized one.
                ApplicationSettings.WindowSettings.Left = RestoreBounds.Left;
                ApplicationSettings.WindowSettings.Top = RestoreBounds.Top;

                // In tray mode minimizing also collapses the window, leaving only the tray icon.
                if (!ShowInTaskbar)
                    Visibility = Visibility.Collapsed;
            }
            else
            {
                Visibility = Visibility.Visible;
            }
        }

        private void TopMost_Click(object sender, EventArgs e)
        {
            if (!(sender is Forms.ToolStripItem menuItem))
                return;

            // No check image means it was off, so the click turns it on; Topmost itself is applied
            // at the next deactivation.
            ApplicationSettings.WindowSettings.TopMost = menuItem.Image == null;
            menuItem.Image = ApplicationSettings.WindowSettings.TopMost ? Icons.check_24x24 : null;
        }
        private void NotifyIcon_MouseClick(object sender, Forms.MouseEventArgs e)
        {
            if (e.Button != Forms.MouseButtons.Left)
                return;

            RestoreWindow();

            // Chat opens only when a new message waits and no call is ringing.
            if (!ApplicationStatus.IncomingCallRinging && ApplicationStatus.HasNewChatMessages)
                Program.Chat.OpenChat();
        }

        private void ITB_Expand_Click(object sender, RoutedEventArgs e)
        {
            ApplicationSettings.WindowSettings.HideFullPanel = !ApplicationSettings.WindowSettings.HideFullPanel;
            RefreshDataPanelPanel();
        }

        #endregion

        #region Functions

        private void RefreshVoipPanel()
        {
            // The first column is the phone panel, 300 wide when VoIP is enabled and 0 otherwise.
            var voipSize = Grid.ColumnDefinitions.First();
            if (Program.VoipEnabled)
            {
                PhoneView.Visibility = Visibility.Visible;
                voipSize.Width = new GridLength(300);
            }
            else
            {
                PhoneView.Visibility = Visibility.Hidden;
                voipSize.Width = new GridLength(0);

                if (ApplicationSettings.WindowSettings.HideFullPanel)
                    RefreshDataPanelPanel();
            }
        }
        private void RefreshDataPanelPanel()
        {
            // The last column holds the data panel, which takes the remaining space when expanded.
            var dataPanelSize = Grid.ColumnDefinitions.Last();
            if (ApplicationSettings.WindowSettings.HideFullPanel)
            {
                ITB_Expand.ImageSource = ImageHelper.CreateBitmapSourceFromBitmap(Icons.expandRight_16x16);

                // A maximized window would ignore the fixed width below, so it is restored to
                // normal first.
                if (WindowState == WindowState.Maximized)
                    WindowState = WindowState.Normal;

                dataPanelSize.Width = new GridLength(0);
                // Equal minimum and maximum lock the collapsed window at 316 wide, the 300-wide
                // phone column plus a margin.
                MaxWidth = MinWidth = Width = 316;
            }
            else
            {
                ITB_Expand.ImageSource = ImageHelper.CreateBitmapSourceFromBitmap(Icons.expandLeft_16x16);

                dataPanelSize.Width = new GridLength(1, GridUnitType.Star);
                MinWidth = 800;
                MaxWidth = int.MaxValue;
                // A saved width of zero means none stored yet, so 800 is used, matching MinWidth.
                Width = ApplicationSettings.WindowSettings.Size.Width != 0 ? ApplicationSettings.WindowSettings.Size.Width : 800;
            }
        }
        public void CloseWindow()
        {
            Dispatcher.Invoke((Action)(() =>
            {
                // While a call is active the request is dropped without any prompt.
                if (Program.Voip != null && Program.Voip.IsActiveCall)
                    return;

                m_forceClose = true;
                Close();
            }));
        }
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            bool forceClose = false;
            if (ShowInTaskbar)
            {
                // In taskbar mode an active call keeps forceClose false, so the window minimizes
                // without asking.
                forceClose = Program.Voip == null || !Program.Voip.IsActiveCall;
                if (forceClose)
                {
                    // Cancel aborts the close, Yes closes, and No falls through to minimizing.
                    var response = System.Windows.Forms.MessageBox.Show(Names.ClosingQuestion, ApplicationInfo.ProductName, System.Windows.Forms.MessageBoxButtons.YesNoCancel);
                    if (response == System.Windows.Forms.DialogResult.Cancel)
                    {
                        e.Cancel = true;
                        return;
                    }
                    forceClose = response == System.Windows.Forms.DialogResult.Yes;
                }
            }
            else
            {
                // In tray mode only a close started by CloseWindow goes through.
                forceClose = m_forceClose;
            }

            if (!forceClose)
            {
                e.Cancel = true;
                WindowState = WindowState.Minimized;
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            // The tray icon is disposed so it does not linger in the notification area, and the
            // field is cleared even if Dispose throws.
            if (m_ni != null)
            {
                try { m_ni.Dispose(); }
                finally { m_ni = null; }
            }
        }

        #endregion
    }
}
