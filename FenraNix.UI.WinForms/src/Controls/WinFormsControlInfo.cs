/*
 * Adapts one WinForms Control to the platform-neutral layout, visibility, focus, style and
 * background-image interfaces. Neutral values are translated both ways: Thickness to Padding,
 * layout alignment to Dock or Anchor, and a NaN size to AutoSize. Enabled and visible states are
 * read through StateGetter, which the static constructor builds once, either from Control's
 * non-public GetState method or from Mono's private fields. Style and image values are cached in
 * fields and pushed to the control only when they change. VisibleChanged subscribes to the wrapped
 * control only while at least one handler is attached.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Common;
using FenraNix.UI.WinForms.Controls.Common;
using FenraNix.UI.WinForms.Drawing;
using FenraNix.UI.WinForms.Extensions;
using FenraNix.Utils;

namespace FenraNix.UI.WinForms.Controls
{
    /// <summary>
    /// The wrapper holds only a reference to the control and never creates or disposes it.
    /// </summary>
    public class WinFormsControlInfo : IControlLayoutController, IControlVisualController, IControlFocusController, IControlWithStyle, IControlWithBackgroundImage
    {
        #region Common

        /// <summary>
        /// Takes a control and a flag value and returns that state bit. It is shared by every
        /// instance and by the static GetIsEnabled and GetIsVisible helpers.
        /// </summary>
        internal static readonly Func<object, object, bool> StateGetter;
        /// <summary>
        /// This is never null, because the constructor guards it.
        /// </summary>
        protected readonly Control Control;

        #endregion

        #region Ctors

        /// <summary>
        /// This runs once before first use. If reflection finds Control's non-public GetState, that
        /// method becomes StateGetter; otherwise the fallback reads fields directly.
        /// </summary>
        static WinFormsControlInfo()
        {
            var getState = typeof(Control).GetMethod("GetState", BindingFlags.Instance | BindingFlags.NonPublic);
            if (getState != null)
                StateGetter = (Func<object, object, bool>)MethodUtils.BuildDelegate(getState);
            else
            {
                // Mono's Control has no GetState; it keeps the control's own flags in fields.
                var visible = typeof(Control).GetField("is_visible", BindingFlags.Instance | BindingFlags.NonPublic);
                var enabled = typeof(Control).GetField("is_enabled", BindingFlags.Instance | BindingFlags.NonPublic);
                // Flag 0x2 reads is_visible, and any other value reads is_enabled. So the 0x4
                // passed by IsEnabled lands on the enabled field.
                StateGetter = (c, flag) => (bool)((int)flag == 0x2 ? visible : enabled).GetValue(c);
            }
        }
        public WinFormsControlInfo(Control control)
        {
            Guard.ArgumentNotNull(control, nameof(control));

            Control = control;
        }

        #endregion

        #region IControlLayoutController implementation

        /// <summary>
        /// Handlers are stored on a private event, while the proxy stays attached to
        /// Control.VisibleChanged only between the first add and the last remove, so no handler is
        /// left on the control when nobody listens.
        /// </summary>
        public event EventHandler VisibleChanged
        {
            add
            {
                // The null check comes before the add, so the proxy is attached exactly once, when
                // the first handler arrives.
                if (VisibleChangedCore is null)
                    Control.VisibleChanged += OnVisibleChangedProxy;
                VisibleChangedCore += value;
            }
            remove
            {
                // The handler is removed first so the null check below sees whether it was the
                // last one.
                VisibleChangedCore -= value;
                if (VisibleChangedCore is null)
                    Control.VisibleChanged -= OnVisibleChangedProxy;
            }
        }
        private event EventHandler VisibleChangedCore;

        public UIPlatform Platform
        {
            get => WinFormsPlatform.Instance;
        }
        public object Parent
        {
            get => Control.Parent;
        }
        object IControlVisualController.Control
        {
            get => Control;
        }
        public Thickness Margin
        {
            get => WinFormsTypesConverter.ConvertPaddingToThickness(Control.Margin);
            set => Control.Margin = WinFormsTypesConverter.ConvertThicknessToPadding(value);
        }
        public Thickness Padding
        {
            get => WinFormsTypesConverter.ConvertPaddingToThickness(Control.Padding);
            set => Control.Padding = WinFormsTypesConverter.ConvertThicknessToPadding(value);
        }
        /// <summary>
        /// The getter maps Top, Bottom, Left, Right and Fill docking to the matching alignments.
        /// Any other Dock value, such as None, is described from Anchor instead.
        /// </summary>
        public ControlLayoutAlignment Alignment
        {
            get
            {
                var d = Control.Dock;

                if (d == DockStyle.Top)
                    return ControlLayoutAlignment.DockTop;
                if (d == DockStyle.Bottom)
                    return ControlLayoutAlignment.DockBottom;
                if (d == DockStyle.Left)
                    return ControlLayoutAlignment.DockLeft;
                if (d == DockStyle.Right)
                    return ControlLayoutAlignment.DockRight;
                if (d == DockStyle.Fill)
                    return ControlLayoutAlignment.Fill;

                else
                    return new ControlLayoutAlignment
                    {
                        HorizontalAlignment = WinFormsTypesConverter.ToHorizontalLayoutAlignment(Control.Anchor),
                        VerticalAlignment = WinFormsTypesConverter.ToVerticalLayoutAlignment(Control.Anchor)
                    };
            }
            // Expanding in both directions gives Fill. Expanding on one axis docks to the Start or
            // End side of the other axis, and any other alignment falls back to Fill. For example,
            // HorizontalExpands with VerticalAlignment End gives Dock Bottom.
            set
            {
                if (value.HorizontalExpands && value.VerticalExpands)
                    Control.Dock = DockStyle.Fill;
                else if (value.HorizontalExpands)
                {
                    if (value.VerticalAlignment == UILayoutAlignment.Start)
                        Control.Dock = DockStyle.Top;
                    else if (value.VerticalAlignment == UILayoutAlignment.End)
                        Control.Dock = DockStyle.Bottom;
                    else
                        Control.Dock = DockStyle.Fill;
                }
                else if (value.VerticalExpands)
                {
                    if (value.HorizontalAlignment == UILayoutAlignment.Start)
                        Control.Dock = DockStyle.Left;
                    else if (value.HorizontalAlignment == UILayoutAlignment.End)
                        Control.Dock = DockStyle.Right;
                    else
                        Control.Dock = DockStyle.Fill;
                }
                else
                {
                    // Dock is cleared so the Anchor set next decides where the control sits.
                    Control.Dock = DockStyle.None;
                    Control.Anchor = WinFormsTypesConverter.ToAnchorStyles(value.HorizontalAlignment, value.VerticalAlignment);
                }
            }
        }

        /// <summary>
        /// NaN means auto size. Because Width and Height share the control's single AutoSize flag,
        /// setting Height to 50 also makes Width report its pixel value, and setting either to NaN
        /// makes both report NaN. Values are truncated, so 120.7 becomes 120.
        /// </summary>
        public double Width
        {
            get => Control.AutoSize ? double.NaN : Control.Width;
            set
            {
                if (double.IsNaN(value))
                    Control.AutoSize = true;
                else
                {
                    Control.AutoSize = false;
                    Control.Width = (int)value;
                }
            }
        }
        public double Height
        {
            get => Control.AutoSize ? double.NaN : Control.Height;
            set
            {
                if (double.IsNaN(value))
                    Control.AutoSize = true;
                else
                {
                    Control.AutoSize = false;
                    Control.Height = (int)value;
                }
            }
        }
        /// <summary>
        /// Each min and max setter rebuilds the Size and keeps the other dimension unchanged. The
        /// int cast truncates fractional values.
        /// </summary>
        public double MinWidth
        {
            get => Control.MinimumSize.Width;
            set => Control.MinimumSize = new Size((int)value, Control.MinimumSize.Height);
        }
        public double MinHeight
        {
            get => Control.MinimumSize.Height;
            set => Control.MinimumSize = new Size(Control.MinimumSize.Width, (int)value);
        }
        public double MaxWidth
        {
            get => Control.MaximumSize.Width;
            set => Control.MaximumSize = new Size((int)value, Control.MaximumSize.Height);
        }
        public double MaxHeight
        {
            get => Control.MaximumSize.Height;
            set => Control.MaximumSize = new Size(Control.MaximumSize.Width, (int)value);
        }

        /// <summary>
        /// The getter reads the control's state flag through StateGetter rather than the Enabled
        /// property, while the setter writes Enabled directly.
        /// </summary>
        public virtual bool IsEnabled
        {
            get => StateGetter(Control, 0x4);
            set => Control.Enabled = value;
        }
        public virtual bool IsVisible
        {
            get
            {
                // A form whose handle has not been created yet counts as visible even when Visible
                // is false, so a form not yet shown reports visible.
                if (Control is Form f)
                    return f.Visible || !f.IsHandleCreated;
                else
                    return StateGetter(Control, 0x2);
            }
            set => Control.Visible = value;
        }
        public virtual bool IsContentVisible
        {
            get => IsVisible;
        }
        public virtual bool IsActive
        {
            get => IsContentVisible && IsEnabled;
        }
        /// <summary>
        /// The checks run in order and the first failing one wins. For example, a visible but
        /// disabled control gives Inactive. Collapsed can only result when a subclass overrides
        /// IsContentVisible, since the base version equals IsVisible.
        /// </summary>
        public virtual ControlVisibilityState State
        {
            get
            {
                if (!IsVisible)
                    return ControlVisibilityState.Hidden;
                if (!IsContentVisible)
                    return ControlVisibilityState.Collapsed;
                if (!IsActive)
                    return ControlVisibilityState.Inactive;
                else
                    return ControlVisibilityState.Normal;
            }
        }
        public bool IsLayoutSuspended
        {
            // Reflection looks up the non-public property on every read; nothing is cached.
            get => (bool)typeof(Control).GetProperty("IsLayoutSuspended", BindingFlags.Instance | BindingFlags.NonPublic).GetMethod.Invoke(Control, null);
        }

        #endregion
        #region IControlFocusController implementation

        public bool IsFocused
        {
            // ContainsFocus is true when the control itself or any child control has focus.
            get => Control.ContainsFocus;
        }

        #endregion

        #region IControlVisualController implementation

        /// <summary>
        /// Selection needs a window handle, so a control without one defers the work to its
        /// HandleCreated event.
        /// </summary>
        public void Select()
        {
            void Created(object s, EventArgs e)
            {
                var c = (Control)s;
                // The local handler unsubscribes itself first, so a later handle re-creation does
                // not select again.
                c.HandleCreated -= Created;

                if (c.CanSelect)
                    c.Select();
                else
                    CollectionHelper.Recursive<Control>(c, x => x.Controls.OfType<Control>()).FirstOrDefault(x => x.CanSelect)?.Select();
            }

            if (Control.IsHandleCreated)
                Created(Control, EventArgs.Empty);
            else
                Control.HandleCreated += Created;
        }

        #endregion

        /// <summary>
        /// These let callers read the same state flags for any Control without creating a wrapper.
        /// </summary>
        public static bool GetIsEnabled(Control control)
        {
            return StateGetter(control, 0x4);
        }
        public static bool GetIsVisible(Control control)
        {
            return StateGetter(control, 0x2);
        }

        #region Event handlers

        private void OnVisibleChangedProxy(object sender, EventArgs e)
        {
            OnVisibleChanged();
        }
        /// <summary>
        /// Raises the event with this wrapper as sender, not the control. Being protected internal,
        /// it can also be called to raise the event without a change on the control.
        /// </summary>
        protected internal void OnVisibleChanged()
        {
            VisibleChangedCore?.Invoke(this, EventArgs.Empty);
        }

        #endregion
        /// <summary>
        /// Builds a depth-first tree dump with four spaces of indent per level, giving each
        /// control's type, location and size, plus its cell and span when the parent is a
        /// TableLayoutPanel. For example, a child button might print as "    Button 10, 5; 75 x 23
        /// Grid: 1, 0, 1 x 1".
        /// </summary>
        internal string GetInfoString()
        {
            var sb = new StringBuilder();

            void Print(Control control, int tab)
            {
                var sb2 = new StringBuilder();
                sb2.Append(' ', tab * 4);
                sb2.Append(control.GetType().Name);
                sb2.Append($" {control.Location.X}, {control.Location.Y}; {control.Width} x {control.Height}");

                if (control.Parent is TableLayoutPanel tpl)
                    sb2.Append($" Grid: {tpl.GetColumn(control)}, {tpl.GetRow(control)}, {tpl.GetColumnSpan(control)} x {tpl.GetRowSpan(control)}");

                sb.AppendLine(sb2.ToString());

                foreach (Control c in control.Controls)
                    Print(c, tab + 1);
            }

            Print(Control, 0);

            return sb.ToString();
        }

        public override string ToString()
        {
            return Control.ToString();
        }

        #region IControlWithStyle implementation

        /// <summary>
        /// These cache the last neutral values set, and the getters return them rather than reading
        /// the control, so a change made straight on the control is not reflected here.
        /// </summary>
        private UIColor _color;
        private UIFont _font;
        private UIColor _backgroundColor;

        public UIColor BackgroundColor
        {
            get => _backgroundColor;
            set
            {
                // Conversion runs only on a change. The parent's BackColor, or the control's own
                // BackColor when there is no parent, is passed to ToColor as the fallback.
                if (_backgroundColor != value)
                {
                    _backgroundColor = value;

                    Control.BackColor = WinFormsTypesConverter.ToColor(value, Control.Parent?.BackColor ?? Control.BackColor);
                }
            }
        }
        public UIColor Color
        {
            get => _color;
            set
            {
                if (_color != value)
                {
                    _color = value;

                    // Text controls take the neutral color themselves. Other controls get a
                    // converted color with Color.Empty as the fallback.
                    if (Control is ITextControl tc)
                        tc.Color = value;
                    else
                    {
                        var c = WinFormsTypesConverter.ToColor(value, System.Drawing.Color.Empty);

                        // While no background color has been set, the text color tints both
                        // background and foreground through SetColor; otherwise only ForeColor
                        // changes, so the chosen background is kept.
                        if (BackgroundColor.IsDefault)
                            SetColor(Control, c);
                        else
                            Control.ForeColor = c;
                    }
                }
            }
        }

        /// <summary>
        /// A search bar only has its foreground changed. A non-empty color sets the background with
        /// a brightness change of 0.8 and the foreground with -0.48. An empty color resets the
        /// background to Empty and the foreground to the platform's default font color.
        /// </summary>
        private static void SetColor(Control control, System.Drawing.Color? color)
        {
            if (control is ISearchBarControl)
                control.ForeColor = color ?? WinFormsPlatform.Instance.DefaultFontColor;

            else if (color != null && !color.Value.IsEmpty)
            {
                control.BackColor = color.Value.ChangeBrightness(0.8f);
                control.ForeColor = color.Value.ChangeBrightness(-0.48f);
            }
            else
            {
                control.BackColor = System.Drawing.Color.Empty;
                control.ForeColor = WinFormsPlatform.Instance.DefaultFontColor;
            }
        }

        public UIFont Font
        {
            get => _font;
            set
            {
                if (_font != value)
                {
                    _font = value;

                    // The parent's font, or the control's own font when there is no parent, is
                    // passed to ToFont as the fallback.
                    Control.Font = WinFormsTypesConverter.ToFont(value, Control.Parent?.Font ?? Control.Font);
                }
            }
        }

        #endregion
        #region IControlWithBackgroundImage implementation

        private object _backgroundImage;

        public object BackgroundImage
        {
            get => _backgroundImage;
            set
            {
                // Because the field is typed object, this is a reference comparison, so a
                // different object holding the same image still triggers a new conversion.
                if (_backgroundImage != value)
                {
                    _backgroundImage = value;

                    Control.BackgroundImage = WinFormsTypesConverter.ToImage(value);
                }
            }
        }
        #endregion
    }
}
