/*
 * Implements a borderless, topmost form that never takes focus: it draws the controller's layout
 * as flat buttons and turns clicks into keystrokes for whichever window keeps focus.
 * RefreshButtons builds the layout when none exists or the controller changes, then sizes and
 * places each key's button by scaling layout units to a pixel size derived from the client area.
 * It runs on load, on every resize, and when a deferred refresh is replayed by the outermost
 * ResumeLayout. Caps, Shift, Ctrl, Alt and AltGr are sticky toggles whose setters recolour their
 * buttons and recase the letters. A normal key press builds a SendKeys string from the active
 * modifiers and then clears every modifier except Caps. WndProc refuses activation and reports the
 * outer edge band as resize borders.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using FenraNix.UI.WinForms.Controls;
using FenraNix.UI.WinForms.Utils;

namespace FenraNix.UI.WinForms
{
    internal class VirtualKeyboardForm : Form
    {
        /// <summary>
        /// Added to the extended style in CreateParams; together with ShowWithoutActivation it
        /// keeps the target window focused so that SendKeys and keybd_event reach it.
        /// </summary>
        private const int WS_EX_NOACTIVATE = 0x08000000;
        private const int WM_NCHITTEST = 0x84;
        private const int WM_MOUSEACTIVATE = 0x21;
        private const int WM_ACTIVATE = 0x06;
        private const int HTLEFT = 10;
        private const int HTRIGHT = 11;
        private const int HTTOP = 12;
        private const int HTTOPLEFT = 13;
        private const int HTTOPRIGHT = 14;
        private const int HTBOTTOM = 15;
        private const int HTBOTTOMLEFT = 16;
        private const int HTBOTTOMRIGHT = 17;
        /// <summary>
        /// Width in pixels of the band along each edge that WndProc reports as a resize border.
        /// </summary>
        private const int FormBorderSide = 5;

        private VirtualKeyboardController _controller;
        private VirtualKeyboardLayout _layout;
        /// <summary>
        /// Backing fields for the modifier toggles; change them only through the properties below
        /// so the button colours stay in step.
        /// </summary>
        private bool _isCapsLockDown;
        private bool _isShiftDown;
        private bool _isCtrlDown;
        private bool _isAltDown;
        private bool _isAltGrDown;
        /// <summary>
        /// Nesting depth of this class's SuspendLayout. While it is above zero, RefreshButtons only
        /// sets _refreshButtonsPending, and the outermost ResumeLayout replays the refresh.
        /// </summary>
        private int _layoutSuspended;
        /// <summary>
        /// Set only when suspension began after the handle existed, so Win32Native.Resume is called
        /// only where Win32Native.Suspend ran.
        /// </summary>
        private bool _paintSuspended;
        private bool _refreshButtonsPending;

        /// <summary>
        /// Lazily creates a default controller. Assigning a different instance rebuilds all
        /// buttons; before the handle exists RefreshButtons returns at once, and OnLoad builds the
        /// layout later from whichever controller is set.
        /// </summary>
        public VirtualKeyboardController Controller
        {
            get => _controller ?? (_controller = new VirtualKeyboardController());
            set
            {
                if (_controller != value)
                {
                    _controller = value;
                    RefreshButtons(true);
                }
            }
        }

        /// <summary>
        /// When true the close key hides the form, keeping it and its modifier state for reuse;
        /// otherwise the key closes the form.
        /// </summary>
        public bool HideMode { get; set; }
        /// <summary>
        /// When true, a DockTo call made before the handle exists keeps the current bounds instead
        /// of docking to the screen bottom.
        /// </summary>
        public bool HasBounds { get; set; }

        protected override bool ShowWithoutActivation => true;

        protected override CreateParams CreateParams
        {
            get
            {
                var createParams = base.CreateParams;
                createParams.ExStyle |= WS_EX_NOACTIVATE;
                return createParams;
            }
        }

        /// <summary>
        /// Runs only on a real change: it highlights the Caps button when one is mapped and recases
        /// every letter.
        /// </summary>
        private bool IsCapsLockDown
        {
            get => _isCapsLockDown;
            set
            {
                if (_isCapsLockDown != value)
                {
                    _isCapsLockDown = value;
                    if (_buttons.TryGetValue(Keys.Capital, out var button))
                        SetIsActive(button, value);
                    RefreshLettersCasing();
                }
            }
        }
        /// <summary>
        /// Both Shift buttons share this one state, so pressing either lights both.
        /// </summary>
        private bool IsShiftDown
        {
            get => _isShiftDown;
            set
            {
                if (_isShiftDown != value)
                {
                    _isShiftDown = value;
                    if (_buttons.TryGetValue(Keys.LShiftKey, out var button))
                        SetIsActive(button, value);
                    if (_buttons.TryGetValue(Keys.RShiftKey, out button))
                        SetIsActive(button, value);
                    RefreshLettersCasing();
                }
            }
        }
        /// <summary>
        /// Ctrl has no effect on casing, so only the two Ctrl buttons are recoloured.
        /// </summary>
        private bool IsCtrlDown
        {
            get => _isCtrlDown;
            set
            {
                if (_isCtrlDown != value)
                {
                    _isCtrlDown = value;
                    if (_buttons.TryGetValue(Keys.LControlKey, out var button))
                        SetIsActive(button, value);
                    if (_buttons.TryGetValue(Keys.RControlKey, out button))
                        SetIsActive(button, value);
                }
            }
        }
        /// <summary>
        /// Alt and AltGr exclude each other: setting this clears AltGr. Both Alt buttons show as
        /// active if either flag is set. The change test compares against both fields. Example:
        /// with AltGr on, DisableModifiers sets IsAltDown = false; _isAltDown already equals false,
        /// but _isAltGrDown does not, so the block runs and AltGr is cleared too.
        /// </summary>
        private bool IsAltDown
        {
            get => _isAltDown;
            set
            {
                if (_isAltDown != value || _isAltGrDown != value)
                {
                    _isAltDown = value;
                    _isAltGrDown = false;
                    if (_buttons.TryGetValue(Keys.Alt, out var button))
                        SetIsActive(button, IsAltDown || IsAltGrDown);
                    if (_buttons.TryGetValue(Keys.RMenu, out button))
                        SetIsActive(button, IsAltDown || IsAltGrDown);
                }
            }
        }
        /// <summary>
        /// Mirror of IsAltDown: setting AltGr clears plain Alt, and both Alt buttons reflect either
        /// flag.
        /// </summary>
        private bool IsAltGrDown
        {
            get => _isAltGrDown;
            set
            {
                if (_isAltDown != value || _isAltGrDown != value)
                {
                    _isAltDown = false;
                    _isAltGrDown = value;
                    if (_buttons.TryGetValue(Keys.Alt, out var button))
                        SetIsActive(button, IsAltDown || IsAltGrDown);
                    if (_buttons.TryGetValue(Keys.RMenu, out button))
                        SetIsActive(button, IsAltDown || IsAltGrDown);
                }
            }
        }

        /// <summary>
        /// Maps Keys values to their buttons and is filled in CreateButton. Lookups use TryGetValue
        /// because a custom layout may omit any of these keys. If two keys share a Keys value, the
        /// later one created wins.
        /// </summary>
        private readonly Dictionary<Keys, Button> _buttons = new Dictionary<Keys, Button>();

        public VirtualKeyboardForm()
        {
            // This is the class's own SuspendLayout. No handle exists yet, so only base layout is
            // suspended, and the matching ResumeLayout finds no pending refresh.
            SuspendLayout();

            FormBorderStyle = FormBorderStyle.None;
            TopMost = true;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;

            Text = "Virtual Keyboard";
            Font = new Font("Tahoma", 11);
            ForeColor = Color.White;
            BackColor = VirtualKeyboardTheme.BackgroundColor;

            DoubleBuffered = true;

            // Initial size of 1760×960 pixels, used until DockTo or the user resizes the form.
            var unit = 80;
            Size = new Size(unit * 11 * 2, unit * 3 * 2);

            // Keeps the form out of focus handling, alongside the no-activate style.
            SetStyle(ControlStyles.Selectable, false);
            ResumeLayout();
        }

        /// <summary>
        /// With force, or on first use when neither a handle nor preset bounds exist, the form
        /// fills the working area's width and its bottom 35%. Example: a 1920×1040 working area at
        /// (0,0) gives height 364 and bounds (0, 676, 1920, 364). Otherwise a form that overlaps
        /// the working area at all is left as is; a form wholly off it is shrunk to fit and moved.
        /// </summary>
        public void DockTo(System.Windows.Forms.Screen screen, bool force = false)
        {
            if (!IsHandleCreated && !HasBounds || force)
            {
                var wa = screen.WorkingArea;
                var height = (int)(wa.Height * 0.35);
                SetBounds(wa.X, wa.Bottom - height, wa.Width, height, BoundsSpecified.All);
            }
            else
            {
                var bounds = Bounds;
                var wa = screen.WorkingArea;
                if (wa.IntersectsWith(bounds))
                    return;

                // Too wide: the form takes the full working width and its height scales by the
                // same ratio. Example: a 1280-wide area and a 1760×960 form give ratio 0.727 and
                // bounds 1280×698.
                if (wa.Width < Width)
                {
                    var ratio = (double)wa.Width / Width;
                    bounds.Width = wa.Width;
                    bounds.Height = (int)(bounds.Height * ratio);
                }
                if (wa.Height < Height)
                {
                    // Fitting a too-tall window scales the width by the same height ratio, so the
                    // proportions are kept.
                    var ratio = (double)wa.Height / Height;
                    bounds.Height = wa.Height;
                    bounds.Width = (int)(bounds.Width * ratio);
                }

                // Anchors the form to the bottom-left corner of the working area.
                bounds.X = wa.X;
                bounds.Y = wa.Bottom - bounds.Height;

                // Skips SetBounds when nothing changed, which avoids a needless resize and button
                // rebuild.
                if (Bounds != bounds)
                    SetBounds(bounds.X, bounds.Y, bounds.Width, bounds.Height, BoundsSpecified.All);
            }
        }

        /// <summary>
        /// Reuses the current controller only when its exact runtime type is T, so a subclass of T
        /// is replaced. Otherwise it assigns a new T through Controller, which rebuilds the
        /// buttons.
        /// </summary>
        public T UseController<T>() where T : VirtualKeyboardController, new()
        {
            if (_controller != null && _controller.GetType() == typeof(T))
                return (T)_controller;

            var controller = new T();
            Controller = controller;
            return controller;
        }

        /// <summary>
        /// Does nothing before the handle exists, and defers while layout is suspended. With
        /// recreate, or when no layout exists, it takes a new layout from the controller, runs
        /// Calculate, and drops the old button map and controls. It then places every element,
        /// creating buttons only for keys that lack one.
        /// </summary>
        private void RefreshButtons(bool recreate = false)
        {
            if (!IsHandleCreated)
                return;
            if (_layoutSuspended > 0)
            {
                _refreshButtonsPending = true;
                return;
            }

            SuspendLayout();
            try
            {
                if (recreate || _layout == null)
                {
                    _layout = Controller.CreateLayout();
                    _layout.Calculate();
                    _buttons.Clear();
                    Controls.ClearAndDispose();
                }

                var clientSize = ClientSize;
                var margin = 6;
                // Per-key width is at least 80 px or a tenth of the client width, but capped so
                // the whole layout fits inside the margins. Example: client width 1920 and a
                // layout 23 units wide give ceil(1910 / 23) = 84, and min(max(80, 192), 84) = 84.
                // Height uses the same rule.
                var buttonWidth = (int)Math.Min(Math.Max(80, clientSize.Width / 10.0), Math.Ceiling((clientSize.Width - 2 * margin + 2) / _layout.Width));
                var buttonHeight = (int)Math.Min(Math.Max(80, clientSize.Height / 5.0), Math.Ceiling((clientSize.Height - 2 * margin + 2) / _layout.Height));
                // Centres the block of keys, never closer than margin to the left or top edge.
                var left = Math.Max(margin, (clientSize.Width - buttonWidth * _layout.Width) / 2.0);
                var top = Math.Max(margin, (clientSize.Height - buttonHeight * _layout.Height) / 2.0);
                var xx = left;
                var yy = top;
                // Right and bottom limits mirror the left and top offsets. Rounding up the key
                // size can push the last keys past them, so such keys are trimmed below.
                var maxX = clientSize.Width - left + 1;
                var maxY = clientSize.Height - top + 1;

                foreach (var row in _layout)
                {
                    foreach (VirtualKeyboardElement element in row)
                    {
                        var elementX = xx + element.X * buttonWidth;
                        var elementY = yy + element.Y * buttonHeight;
                        // Subtracting 2 leaves a 2-pixel gap between neighbours; Max(1) keeps the
                        // size positive when the form is very small.
                        var elementW = Math.Max(1, element.Width * buttonWidth - 2);
                        var elementH = Math.Max(1, element.Height * buttonHeight - 2);

                        if (elementX + elementW > maxX)
                            elementW = Math.Max(1, elementW - (elementX + elementW - maxX));
                        if (elementY + elementH > maxY)
                            elementH = Math.Max(1, elementH - (elementY + elementH - maxY));

                        // A key that already has a button keeps it, so on resize buttons are only
                        // repositioned. Non-key elements are placed only if they already carry a
                        // Control.
                        if (element is VirtualKeyboardKey key)
                        {
                            if (key.Control is null)
                                key.Control = CreateButton(key);
                        }
                        if (element.Control != null)
                        {
                            element.Control.SetBounds((int)elementX, (int)elementY, (int)elementW, (int)elementH);
                            // Adds the control only when it is not yet a child, so repeated
                            // resizes never add it twice.
                            if (!ReferenceEquals(element.Control.Parent, this))
                                Controls.Add(element.Control);
                        }
                    }
                }
            }
            finally
            {
                ResumeLayout();
            }
        }
        /// <summary>
        /// A letter is shown upper case when exactly one of Caps and Shift is on. Only Text2 of
        /// letter buttons changes; other keys keep showing both legends.
        /// </summary>
        private void RefreshLettersCasing()
        {
            if (_layout is null)
                return;

            SuspendLayout();
            try
            {
                foreach (var row in _layout)
                {
                    foreach (var element in row)
                    {
                        if (element is VirtualKeyboardKey key && key.IsLetter)
                        {
                            var isUpper = IsCapsLockDown;
                            if (IsShiftDown)
                                isUpper = !isUpper;

                            if (key.Control is VirtualButton button)
                            {
                                button.Text2 = isUpper ? key.Text.ToUpper() : key.Text.ToLower();
                                button.Invalidate();
                            }
                        }
                    }
                }
            }
            finally
            {
                ResumeLayout();
            }
        }
        /// <summary>
        /// Background colour: an explicit Color wins. Otherwise a key whose text starts with a
        /// digit and has no shifted legend, such as a numpad digit, gets the light colour, and the
        /// rest get the normal colour. Text2 puts the shifted legend on the line above the normal
        /// one. Keys with a Keys value are registered in _buttons so the modifier setters can find
        /// them.
        /// </summary>
        private Button CreateButton(VirtualKeyboardKey model)
        {
            var result = new VirtualButton
            {
                FlatStyle = FlatStyle.Flat,
                BackColor = model.Color is var color && !color.IsEmpty ? model.Color : (char.IsDigit(model.Text[0]) && string.IsNullOrEmpty(model.ShiftText)) ? VirtualKeyboardTheme.LightButtonColor : VirtualKeyboardTheme.ButtonColor,
                TabStop = false,
            };
            result.FlatAppearance.BorderSize = 0;
            result.FlatAppearance.BorderColor = BackColor;
            if (model.Font != null)
                result.Font = model.Font;

            result.Tag = model;
            result.Text2 = !string.IsNullOrEmpty(model.ShiftText) ? model.ShiftText + Environment.NewLine + model.Text : model.Text;
            if (model.Key != Keys.None)
                _buttons[model.Key] = result;
            result.Click += OnButtonClick;

            return result;
        }
        /// <summary>
        /// The inactive state always returns to ButtonColor, whatever colour the button was created
        /// with.
        /// </summary>
        private void SetIsActive(Button button, bool isActive)
        {
            button.BackColor = isActive ? VirtualKeyboardTheme.ActiveButtonColor : VirtualKeyboardTheme.ButtonColor;
        }

        private void OnButtonClick(object sender, EventArgs e)
        {
            // Tag holds the key model stored in CreateButton.
            var key = (VirtualKeyboardKey)((Button)sender).Tag;
            OnButtonClick(key);
        }
        /// <summary>
        /// A custom action takes priority; its false result, like any exception, marks the press as
        /// failed. The return inside try still runs finally, which flashes a failed key red.
        /// Otherwise modifier keys toggle, keys without a Keys value go through SendKeys, and other
        /// Keys values go through keybd_event.
        /// </summary>
        private void OnButtonClick(VirtualKeyboardKey key)
        {
            var completed = true;
            try
            {
                if (key.CustomAction != null)
                {
                    completed = key.CustomAction(key);
                    return;
                }

                switch (key.Key)
                {
                    case Keys.Cancel:
                        OnCloseButton();
                        break;
                    case Keys.Capital:
                        IsCapsLockDown = !IsCapsLockDown;
                        break;
                    case Keys.LShiftKey:
                    case Keys.RShiftKey:
                        IsShiftDown = !IsShiftDown;
                        break;
                    case Keys.LControlKey:
                    case Keys.RControlKey:
                        IsCtrlDown = !IsCtrlDown;
                        break;
                    case Keys.Alt:
                        // Turns Alt off if either Alt or AltGr is on; otherwise turns plain Alt
                        // on. Because the setter tests both fields, clicking Alt while AltGr is on
                        // clears both.
                        IsAltDown = !IsAltDown && !IsAltGrDown;
                        break;
                    case Keys.RMenu:
                        IsAltGrDown = !IsAltDown && !IsAltGrDown;
                        break;
                    // Example: with Shift and Ctrl on, Caps off, clicking 'a' sends "+^a": Caps
                    // xor Shift is true, so "+", then "^", then Code, since 'a' has no ShiftCode.
                    // AltGr adds "^%" and suppresses the separate Ctrl prefix so "^" is not
                    // doubled. Shift with '1' sends "+!", taking ShiftCode.
                    case Keys.None:
                        var sb = new StringBuilder(16);
                        if (key.IsLetter ? IsCapsLockDown ^ IsShiftDown : IsShiftDown)
                            sb.Append("+");
                        if (IsCtrlDown && !IsAltGrDown)
                            sb.Append("^");
                        if (IsAltDown)
                            sb.Append("%");
                        if (IsAltGrDown)
                            sb.Append("^%");
                        if (IsShiftDown && !string.IsNullOrEmpty(key.ShiftCode))
                            sb.Append(key.ShiftCode);
                        else
                            sb.Append(key.Code);
                        // Modifiers are cleared before sending so they act once per key; Caps
                        // stays as it was.
                        DisableModifiers();
                        SendKeys.SendWait(sb.ToString());
                        break;

                    // Covers Keys values the switch does not handle, such as the Win keys. The
                    // code is cast to a byte and issued through keybd_event without any modifier
                    // prefix, and the modifiers are cleared afterwards.
                    default:
                        NativeApi.PressKey((byte)key.Key);
                        DisableModifiers();
                        break;
                }
            }
            catch
            {
                completed = false;
            }
            finally
            {
                // Flashes only when the button is not already red. This keeps the close key and
                // rapid repeat clicks from saving red as the colour to restore. After 100 ms
                // BeginInvoke restores the colour on the UI thread, and any error from a form torn
                // down in between is swallowed.
                if (!completed)
                {
                    var oldColor = key.Control.BackColor;
                    if (oldColor != VirtualKeyboardTheme.DangerButtonColor)
                    {
                        key.Control.BackColor = VirtualKeyboardTheme.DangerButtonColor;
                        Task.Run(async () =>
                        {
                            await Task.Delay(100);
                            if (IsHandleCreated)
                            {
                                try
                                {
                                    BeginInvoke(new Action(() => key.Control.BackColor = oldColor));
                                }
                                catch { }
                            }
                        });
                    }
                }
            }
        }

        private void OnCloseButton()
        {
            if (HideMode)
                Hide();
            else
                Close();
        }
        /// <summary>
        /// Caps is left alone. Setting IsAltDown to false also clears AltGr through that setter.
        /// </summary>
        private void DisableModifiers()
        {
            IsShiftDown = false;
            IsCtrlDown = false;
            IsAltDown = false;
        }

        /// <summary>
        /// Hides rather than overrides the base method, so only calls made through this type reach
        /// the counter. Only the outermost call suspends base layout and, once a handle exists,
        /// calls Win32Native.Suspend.
        /// </summary>
        public new void SuspendLayout()
        {
            if (++_layoutSuspended == 1)
            {
                base.SuspendLayout();
                if (IsHandleCreated)
                {
                    Win32Native.Suspend(this);
                    _paintSuspended = true;
                }
            }
        }
        public new void ResumeLayout()
        {
            ResumeLayout(true);
        }
        /// <summary>
        /// At depth zero it first replays a deferred RefreshButtons, which nests its own suspend
        /// and resume around the rebuild. It then resumes base layout without an immediate layout
        /// pass and calls Win32Native.Resume if painting was suspended.
        /// </summary>
        public new void ResumeLayout(bool performLayout)
        {
            if (--_layoutSuspended == 0)
            {
                if (_refreshButtonsPending)
                {
                    _refreshButtonsPending = false;
                    RefreshButtons();
                }

                base.ResumeLayout(false);
                if (_paintSuspended)
                {
                    Win32Native.Resume(this, true);
                }
            }
        }

        /// <summary>
        /// First point where the handle exists, so the initial build happens here.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            RefreshButtons();
        }
        /// <summary>
        /// Repositions every button for the new client size; before the handle exists the call
        /// returns at once.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            RefreshButtons();
        }
        /// <summary>
        /// Points within FormBorderSide pixels of an edge report resize hit codes, so the
        /// borderless form can be resized; corners are tested first. Example: with a 1920×364
        /// client, (3, 200) gives HTLEFT and (1917, 2) gives HTTOPRIGHT. Interior points fall
        /// through to the base handler.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_NCHITTEST)
            {
                var pClient = PointToClient(new Point(m.LParam.ToInt32()));
                var cSize = ClientSize;
                if (pClient.X <= FormBorderSide)
                {
                    if (pClient.Y <= FormBorderSide)
                        m.Result = (IntPtr)HTTOPLEFT;
                    else if (pClient.Y >= cSize.Height - FormBorderSide)
                        m.Result = (IntPtr)HTBOTTOMLEFT;
                    else
                        m.Result = (IntPtr)HTLEFT;
                    return;
                }
                else if (pClient.X >= cSize.Width - FormBorderSide)
                {
                    if (pClient.Y <= FormBorderSide)
                        m.Result = (IntPtr)HTTOPRIGHT;
                    else if (pClient.Y >= cSize.Height - FormBorderSide)
                        m.Result = (IntPtr)HTBOTTOMRIGHT;
                    else
                        m.Result = (IntPtr)HTRIGHT;
                    return;
                }
                else
                {
                    if (pClient.Y <= FormBorderSide)
                    {
                        m.Result = (IntPtr)HTTOP;
                        return;
                    }
                    if (pClient.Y >= cSize.Height - FormBorderSide)
                    {
                        m.Result = (IntPtr)HTBOTTOM;
                        return;
                    }
                }
            }
            // Both activation messages skip base handling entirely, so clicks never make this form
            // the active window.
            if (m.Msg == WM_MOUSEACTIVATE || m.Msg == WM_ACTIVATE)
            {
                m.Result = (IntPtr)0x0003; // MA_NOACTIVATE
            }
            else
            {
                base.WndProc(ref m);
            }
        }

        /// <summary>
        /// Runs only for drags over the form's own background, since buttons receive their own
        /// mouse events. It releases mouse capture and then sends a native message to the form's
        /// own handle.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.Button == MouseButtons.Left)
            {
                NativeApi.ReleaseCapture();
                NativeApi.SendMessage(Handle, 0xA1, 2, 0);
            }
        }
        /// <summary>
        /// Double-clicking the background forces the form back to the bottom 35% of its current
        /// screen.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            DockTo(Screen.FromControl(this), true);
        }

        /// <summary>
        /// Paints its legend from Text2 rather than Text, so both the two-line shifted legend and
        /// the letter casing changes go through one property. The legend is skipped when the button
        /// is under 10 px in either dimension.
        /// </summary>
        private class VirtualButton : Button
        {
            public string Text2 { get; set; }

            public VirtualButton()
            {
                SetStyle(ControlStyles.Selectable, false);
                SetStyle(ControlStyles.UserPaint, true);
            }
            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);

                if (Width < 10 || Height < 10)
                    return;

                using (var format = new StringFormat { LineAlignment = StringAlignment.Center, Alignment = StringAlignment.Center, FormatFlags = StringFormatFlags.NoWrap })
                using (var brush = new SolidBrush(ForeColor))
                {
                    var g = e.Graphics;
                    var font = Font;
                    g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
                    g.DrawString(Text2, font, brush, new Rectangle(new Point(), Size), format);
                }
            }
        }
        private static class NativeApi
        {
            [DllImport("user32.dll")]
            private static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, int dwExtraInfo);

            [DllImport("user32")]
            public static extern bool ReleaseCapture();
            [DllImport("user32")]
            public static extern int SendMessage(IntPtr hWnd, int Msg, int wp, int lp);

            /// <summary>
            /// Calls keybd_event twice for the same virtual-key code: first with flags 1, then with
            /// flags 2|1.
            /// </summary>
            public static void PressKey(byte keyCode)
            {
                keybd_event(keyCode, 0x45, 1, 0);
                keybd_event(keyCode, 0x45, 2 | 1, 0);
            }
        }
    }
}
