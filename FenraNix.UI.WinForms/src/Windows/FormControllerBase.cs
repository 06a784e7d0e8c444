/*
 * Adapts a WinForms Form to the framework's window interfaces. The constructor hooks Form events
 * and re-raises them as Opened, Activated, Deactivated, CloseButtonClicked, Closed and
 * LayoutChanged, with the controller as sender. Closing has two steps: a user close is cancelled
 * unless _closed has become true, which happens when a CloseButtonClicked handler calls Close.
 * Caption, Icon and Layout translate between framework values and Form properties, and key and
 * message handling is forwarded to shared helpers.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using FenraNix.UI.Components.States;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Menus;
using FenraNix.UI.Runtime;
using FenraNix.UI.Windows;
using FenraNix.UI.WinForms.Controls;
using FenraNix.UI.WinForms.Runtime;
using FenraNix.UI.WinForms.Utils;

namespace FenraNix.UI.WinForms.Windows
{
    internal abstract class FormControllerBase : IWindow, IControlWithCaption, IControl, IControlWithIcon, IControlWithClose, IContentControl, IVisualControl, IControlWithLayoutState, IControlWithMenu, IMessageHandler
    {
        /// <summary>
        /// A weak reference, so remembering the last form shut through Close does not keep it
        /// alive; LastClosedForm returns null once that form is collected.
        /// </summary>
        private static WeakReference<Form> s_LastClosedForm;

        private string _title;
        private object _icon;
        private bool _closed;

        public abstract object Content { get; set; }

        public IControlVisualController VisualController { get; }
        protected Form Form { get; }

        public object Container { get; set; }
        public DynamicViewManager Manager => (Container as WindowContainer)?.Manager;

        public event EventHandler Opened;
        public event EventHandler Activated;
        public event EventHandler Deactivated;
        public event EventHandler CloseButtonClicked;
        public event EventHandler Closed;

        public string Caption
        {
            get => _title;
            set
            {
                if (_title != value)
                {
                    // Line breaks are flattened for the title bar, so "Save\r\nAll" becomes "Save
                    // - All".
                    _title = value
                        ?.Replace("\n", " - ")
                        .Replace("\r", "");
                    Form.Text = _title;
                }
            }
        }
        public object Icon
        {
            get => _icon;
            set
            {
                // A null or unconvertible icon updates _icon but leaves the Form's current icon in
                // place.
                if (!Equals(_icon, value))
                {
                    _icon = value;
                    if (value != null)
                    {
                        if (WinFormsTypesConverter.ToIcon(value) is { } i)
                            Form.Icon = i;
                    }
                }
            }
        }
        public object Tag
        {
            get => Form.Tag;
            set => Form.Tag = value;
        }
        public bool ShowWithoutActivation { get; set; }
        public bool Backdrop { get; set; }

        internal static Form LastClosedForm => s_LastClosedForm?.TryGetTarget(out var target) == true ? target : null;
        internal bool HasWindowSize { get; set; }

        public object Layout
        {
            get
            {
                // When the form is maximized or minimized, RestoreBounds is stored so restoring
                // gives the normal size; the maximized state is recorded separately.
                var bounds = Form.WindowState == FormWindowState.Maximized || Form.WindowState == FormWindowState.Minimized ? Form.RestoreBounds : Form.DesktopBounds;
                return new WindowLayoutState
                {
                    Maximized = Form.WindowState == FormWindowState.Maximized,
                    Width = bounds.Width,
                    Height = bounds.Height,
                    X = bounds.X,
                    Y = bounds.Y,
                };
            }
            set
            {
                if (value is WindowLayoutState windowLayout)
                {
                    // Saved sizes are clamped to the form's minimum, so a stored 300x200 with a
                    // 485x155 minimum becomes 485x200.
                    var size = new Size(Math.Max(Form.MinimumSize.Width, windowLayout.Width), Math.Max(Form.MinimumSize.Height, windowLayout.Height));
                    var location = new Point(windowLayout.X, windowLayout.Y);
                    if (!size.IsEmpty)
                    {
                        // Position is restored only when the setting allows; otherwise only the
                        // size is applied and the form keeps its start position.
                        if (WinFormsSettings.Current.RestoreWindowPosition)
                        {
                            Form.StartPosition = FormStartPosition.Manual;
                            Form.SetBounds(location.X, location.Y, size.Width, size.Height);
                        }
                        else
                            Form.Size = size;
                        HasWindowSize = true;
                    }

                    // Maximizing after the bounds are set makes those bounds the restore size.
                    if (windowLayout.Maximized)
                        Form.WindowState = FormWindowState.Maximized;
                }
            }
        }
        public event EventHandler LayoutChanged;

        public MenuController MenuController { get; } = new MenuController();

        [SuppressMessage("ReSharper", "DelegateSubtraction")]
        protected FormControllerBase(Form form)
        {
            Form = form ?? throw new ArgumentNullException(nameof(form));
            VisualController = new WinFormsControlInfo(Form);

            // A form that implements IControlTarget gets a back-reference to this controller.
            if (form is IControlTarget controlTarget)
                controlTarget.Proxy = this;

            Form.StartPosition = FormStartPosition.CenterScreen;
            Form.Load += (s, e) => Opened?.Invoke(this, e);
            Form.Activated += (s, e) => Activated?.Invoke(this, e);
            // Backdrop windows close as soon as they lose activation.
            Form.Deactivate += (s, e) =>
            {
                Deactivated?.Invoke(this, e);
                if (Backdrop)
                    Form.Close();
            };
            Form.FormClosing += (s, e) =>
            {
                // Only unconfirmed user closes are intercepted; a CloseButtonClicked handler
                // allows the close by calling Close, and otherwise it is cancelled.
                if (e.CloseReason == CloseReason.UserClosing && !_closed)
                {
                    CloseButtonClicked?.Invoke(this, e);
                    e.Cancel = !_closed;
                }
            };
            // Closed fires when the window handle is destroyed, whatever path closed the form.
            Form.HandleDestroyed += (s, e) => Closed?.Invoke(this, e);

            Form.SizeChanged += (s, e) => LayoutChanged?.Invoke(this, e);
            Form.LocationChanged += (s, e) => LayoutChanged?.Invoke(this, e);
        }

        public bool TryBringToFront()
        {
            // Returns false without the native call when no handle exists yet.
            return Form.IsHandleCreated && Win32Native.BringToForeground(Form.Handle);
        }
        public void Close()
        {
            // _closed is set before Form.Close so that the FormClosing handler lets this close
            // through.
            _closed = true;
            s_LastClosedForm = new WeakReference<Form>(Form);
            Form.Close();
        }

        public bool ProcessWindowCmdKey(Control control, Keys keyData)
        {
            return WinFormsDynamicViewHelper.ProcessWindowCmdKey(control, Manager, keyData);
        }
        public bool ProcessWindowCmdKeyAfter(Control control, Keys keyData)
        {
            return WinFormsDynamicViewHelper.ProcessWindowCmdKeyAfter(control, Manager, keyData);
        }

        void IMessageHandler.HandleMessage(object context, UIMessage message)
        {
            FormStatusHelper.Show(Form, message);
        }
    }
}
