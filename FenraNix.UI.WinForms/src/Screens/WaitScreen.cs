/*
 * A borderless wait window that shows a spinner over a target control without taking activation.
 * Show starts a 100 ms timer. After the third tick the window is shown owned by the target, then
 * opacity rises by 0.1 per tick until opaque. With no target control, or an empty window list, it
 * is shown modally instead. Once its handle exists, it sizes and places itself over the target and
 * follows size, location and parent changes along the target's parent chain. It disposes itself
 * when the target's handle is destroyed or the target is disposed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using FenraNix.UI.Screens;
using FenraNix.UI.WinForms.Controls;
using FenraNix.Utils;
using FenraNix.UI.Platform.Resources;

#nullable enable

namespace FenraNix.UI.WinForms.Screens
{
    public sealed partial class WaitScreen : Form, IWaitScreen
    {
        /// <summary>
        /// Answered with MA_NOACTIVATE in WndProc, so clicks on the window never activate it.
        /// </summary>
        private const int WM_MOUSEACTIVATE = 0x21;
        private const int MA_NOACTIVATE = 3;

        /// <summary>
        /// The target followed by its ancestors, each with handlers attached; RemoveChain detaches
        /// them all.
        /// </summary>
        private readonly List<Control> _parentChain = new();
        private Timer? _timer;

        #region Properties
        public object? Target { get; set; }
        public Form? TargetForm => (Target as Control)?.FindForm();
        protected override bool ShowWithoutActivation => true;
        #endregion

        public WaitScreen()
        {
            this.SuspendLayout();

            this.BackColor = Color.White;
            // With white as the transparency key, the white background is see-through and only the
            // spinner shows.
            this.TransparencyKey = Color.White;
            this.Opacity = 0;
            this.FormBorderStyle = FormBorderStyle.None;
            this.ControlBox = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.MinimumSize = this.Size = new Size(80, 80);
            this.Text = Strings.Loading;

            var spinnerControl = (Control)WinFormsPlatform.Instance.ControlFactory.CreateSpinnerControl();
            spinnerControl.Dock = DockStyle.Fill;
            spinnerControl.TabStop = false;
            this.Controls.Add(spinnerControl);

            this.ResumeLayout();
        }

        #region IAsyncProgressForm

        void IWaitScreen.Show()
        {
            // Ticks 1 and 2 do nothing, giving a 200 ms delay. Tick 3 shows the window over the
            // target, and later ticks fade it in over about a second. From tick 3 on, a disposed
            // screen or target stops the timer.
            int ticks = 0;
            _timer = new Timer();
            _timer.Interval = 100;
            _timer.Tick += delegate
            {
                bool stop = false;
                if (++ticks > 2)
                {
                    if (this.IsDisposed || (Target is Control { IsDisposed: true }))
                        stop = true;
                    else if (ticks == 3)
                    {
                        if (Target is Control target)
                            Show(target);
                    }
                    else if (this.Opacity < 1)
                    {
                        this.Opacity += 0.1;
                    }
                    else
                    {
                        stop = true;
                    }
                }
                if (stop)
                {
                    _timer.Enabled = false;
                    _timer.Dispose();
                    _timer = null;
                }
            };
            _timer.Enabled = true;

            // If UIAppContext.Current is null, the comparison is false, so only a Target that is
            // not a Control forces the modal path. ShowDialog blocks here while the timer keeps
            // ticking.
            if (UIAppContext.Current?.WindowManager.Windows.Count == 0 || Target is not Control)
                ShowDialog();
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Target must be set before the handle is created; otherwise the window is just centered
        /// on screen.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            if (Target is Control target)
            {
                BuildChain();
                UpdateSizeAndPosition();

                target.HandleDestroyed += Target_HandleDestroyed;
                target.Disposed += Target_Disposed;
            }
            else
            {
                this.StartPosition = FormStartPosition.CenterScreen;
            }
        }
        protected override void OnHandleDestroyed(EventArgs e)
        {
            base.OnHandleDestroyed(e);

            if (Target is Control target)
            {
                RemoveChain();

                target.HandleDestroyed -= Target_HandleDestroyed;
                target.Disposed -= Target_Disposed;
            }
        }
        protected override void Dispose(bool disposing)
        {
            _timer?.Dispose();
            base.Dispose(disposing);
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_MOUSEACTIVATE)
                m.Result = (IntPtr)MA_NOACTIVATE;
            else
                base.WndProc(ref m);
        }
        #endregion

        private void UpdateSizeAndPosition()
        {
            if (Target is Control target)
            {
                // Matches the target's size and puts the window at the screen position of the
                // target's client origin.
                Size = target.Size;
                Location = target.PointToScreen(Point.Empty);
            }
        }

        #region Manage register on control tree

        /// <summary>
        /// Detaches first so handlers never stack. SizeChanged is watched only on the target, while
        /// LocationChanged and ParentChanged are watched on every control in the chain.
        /// </summary>
        private void BuildChain()
        {
            RemoveChain();

            _parentChain.AddRange(CollectionHelper.Recursive(Target as Control, x => x.Parent));

            foreach (var parent in _parentChain)
            {
                if (parent == Target)
                    parent.SizeChanged += Parent_SizeOrLocationChanged;

                parent.LocationChanged += Parent_SizeOrLocationChanged;
                parent.ParentChanged += Parent_ParentChanged;
            }
        }
        private void RemoveChain()
        {
            foreach (var parent in _parentChain)
            {
                if (parent == Target)
                    parent.SizeChanged -= Parent_SizeOrLocationChanged;

                parent.LocationChanged -= Parent_SizeOrLocationChanged;
                parent.ParentChanged -= Parent_ParentChanged;
            }

            _parentChain.Clear();
        }
        private void Parent_ParentChanged(object? sender, EventArgs e)
        {
            // A reparented ancestor changes the chain, so it is rebuilt before repositioning.
            BuildChain();
            UpdateSizeAndPosition();
        }
        private void Parent_SizeOrLocationChanged(object? sender, EventArgs e)
        {
            UpdateSizeAndPosition();
        }
        /// <summary>
        /// The wait screen does not outlive its target; both Disposed and HandleDestroyed dispose
        /// it.
        /// </summary>
        private void Target_Disposed(object? sender, EventArgs e)
        {
            Dispose();
        }
        private void Target_HandleDestroyed(object? sender, EventArgs e)
        {
            Dispose();
        }

        #endregion
    }
}
