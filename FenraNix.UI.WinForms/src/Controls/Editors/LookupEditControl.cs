/*
 * A lookup editor: a text box shows display text for Value, a "..." label opens the IItemLookup's
 * search model in a window, and an "x" label clears Value. RefreshDisplayValue builds the text in
 * this order: a DisplayProvider if one is set, otherwise the value's ToString when DisplayMember
 * is empty, otherwise an ItemLookup lookup whose result's DisplayMember is shown. RefreshControls
 * keeps the labels' visibility and the text box's read-only state in step with ItemLookup, Value
 * and ReadOnly. The two labels share mouse handlers that recolor whichever label raised the event.
 */
using System;
using System.Windows.Forms;
using FenraNix.Utils;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Editors;
using FenraNix.UI.Components;

namespace FenraNix.UI.WinForms.Controls.Editors
{
    public class LookupEditControl : UserControl, ILookupEditControl
    {
        #region Fields

        private IItemLookup _itemLookup;
        private string _valueMember;
        private string _displayMember;
        private IDisplayProvider _displayProvider;
        private object _value;
        private bool _textChanging;
        /// <summary>
        /// Holds the requested ReadOnly. The ReadOnly getter reads the text box instead, which
        /// RefreshControls also makes read-only whenever ItemLookup is null.
        /// </summary>
        private bool _readOnly;
        /// <summary>
        /// Hover and press flags shared by both labels; ChangeStyle reads them.
        /// </summary>
        private bool m_mouseOver;
        private bool m_mouseDown;
        private System.ComponentModel.IContainer components;
        private Panels.FrameControl P_TextBox;
        private TextBox TB_Text;
        private Panels.FrameControl P_Button;
        private Label L_Button;
        private Panels.FrameControl P_Clear;
        private Label L_Clear;

        #endregion

        #region Events

        public event EventHandler ValueChanged;

        #endregion

        #region Properties

        public IControlVisualController VisualController { get; }

        public object Value
        {
            get => _value;
            set
            {
                // object != compares references, so an equal boxed value still counts as a change.
                // The text lookup is async and may finish after ValueChanged has been raised.
                if (_value != value)
                {
                    _value = value;
                    RefreshControls();
                    RefreshDisplayValue();
                    ValueChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
        public IItemLookup ItemLookup
        {
            get => _itemLookup;
            set
            {
                if (!ReferenceEquals(_itemLookup, value))
                {
                    _itemLookup = value;
                    RefreshControls();
                    RefreshDisplayValue();
                }
            }
        }
        public string ValueMember
        {
            get => _valueMember;
            set
            {
                if (_valueMember != value)
                {
                    _valueMember = value;
                }
            }
        }
        public string DisplayMember
        {
            get => _displayMember;
            set
            {
                if (_displayMember != value)
                {
                    _displayMember = value;
                    RefreshDisplayValue();
                }
            }
        }
        public bool AllowNull { get; set; }
        /// <summary>
        /// The getter reports true while ItemLookup is null, even after false was assigned, and
        /// that also blocks SelectItem and the clear label.
        /// </summary>
        public bool ReadOnly { get => TB_Text.ReadOnly; set { _readOnly = value; TB_Text.ReadOnly = value; } }
        public IDisplayProvider DisplayProvider
        {
            get => _displayProvider;
            set
            {
                if (!ReferenceEquals(_displayProvider, value))
                {
                    _displayProvider = value;
                    RefreshDisplayValue();
                }
            }
        }
        /// <summary>
        /// This text is shown when DisplayMember is set and either no ItemLookup exists or the
        /// lookup returns null.
        /// </summary>
        public string ItemNotFoundText { get; set; } = "";

        #endregion

        #region Constructors

        public LookupEditControl()
        {
            InitializeComponent();
            VisualController = new WinFormsControlInfo(this);

            TB_Text.PreviewKeyDown += TB_Text_PreviewKeyDown;
            TB_Text.GotFocus += TB_Text_GotFocus;
            TB_Text.LostFocus += TB_Text_LostFocus;
            L_Button.MouseEnter += L_Button_MouseEnter;
            L_Button.MouseLeave += L_Button_MouseLeave;
            L_Button.MouseDown += L_Button_MouseDown;
            L_Button.MouseUp += L_Button_MouseUp;
            // This second MouseUp handler runs after the styling handler and opens the search for
            // any mouse button.
            L_Button.MouseUp += (s, e) => SelectItem();
            L_Clear.MouseEnter += L_Button_MouseEnter;
            L_Clear.MouseLeave += L_Button_MouseLeave;
            L_Clear.MouseDown += L_Button_MouseDown;
            L_Clear.MouseUp += L_Button_MouseUp;
            // Clearing through the x label likewise reacts to any button, but is ignored while
            // ReadOnly reports true.
            L_Clear.MouseUp += (s, e) => { if (!ReadOnly) Value = null; };
            // Toggling Enabled redraws the text even while the control has focus.
            EnabledChanged += (s, e) => RefreshText(true);
            ForeColorChanged += (s, e) =>
            {
                var c = ForeColor;
                P_Clear.ForeColor = c;
                P_Button.ForeColor = c;
                P_TextBox.ForeColor = c;
                TB_Text.ForeColor = c;
            };
            BackColorChanged += (s, e) =>
            {
                var c = BackColor;
                P_Clear.BackColor = c;
                P_Button.BackColor = c;
                P_TextBox.BackColor = c;
                TB_Text.BackColor = c;
            };

            // With no ItemLookup yet, both labels are hidden and the text box is read-only.
            RefreshControls();
        }

        #endregion

        #region Methods

        private void RefreshDisplayValue()
        {
            RefreshDisplayValue(Value, true);
        }
        /// <summary>
        /// After an ItemLookup call, the text is set only when the lookup completes, by which time
        /// the caller has returned. _textChanging is cleared only at that point.
        /// </summary>
        private async void RefreshDisplayValue(object value, bool canLookup)
        {
            _textChanging = true;
            try
            {
                if (DisplayProvider != null)
                {
                    TB_Text.Text = DisplayProvider.GetName(value);
                    return;
                }

                if (string.IsNullOrEmpty(DisplayMember))
                {
                    TB_Text.Text = value?.ToString();
                    return;
                }

                // With canLookup set, value is treated as a key and replaced by the item found for
                // it.
                if (canLookup)
                {
                    var lookup = ItemLookup;
                    if (lookup != null)
                    {
                        value = await lookup.LookupAsync(value);
                        if (value == null)
                        {
                            TB_Text.Text = ItemNotFoundText;
                            return;
                        }
                    }
                    else
                    {
                        TB_Text.Text = ItemNotFoundText;
                        return;
                    }
                }

                // TypeUtils reads the property named by DisplayMember from the item; for example,
                // "Name" shows the found item's Name text.
                var displayValue = TypeUtils.TryGetPropertyValue(value, DisplayMember, false, null);

                TB_Text.Text = displayValue?.ToString();
            }
            finally
            {
                _textChanging = false;
            }
        }

        /// <summary>
        /// Only a window result of true applies a selection. When ValueMember is set, the chosen
        /// item is reduced to that property, so Value holds a key, and RefreshDisplayValue then
        /// looks that key up again to find the display text.
        /// </summary>
        private async void SelectItem()
        {
            if (ReadOnly)
                return;

            var dataSource = ItemLookup?.GetSearchModel();
            if (dataSource == null)
                return;

            var dialogResult = await UIManager.ShowWindowAsync(dataSource);
            if (dialogResult.Result != true)
                return;

            var value = ItemLookup.GetSearchModelResult(dataSource);
            if (value != null && !string.IsNullOrEmpty(ValueMember))
                value = TypeUtils.TryGetPropertyValue(value, ValueMember, false, null);

            Value = value;
        }

        private void RefreshText(bool force)
        {
            // The non-short-circuit | refreshes when focus is outside the control or when forced;
            // otherwise the text in the box is left as it is.
            if (!ContainsFocus | force)
                RefreshDisplayValue();
        }
        private void RefreshControls()
        {
            P_Button.Visible = ItemLookup != null;
            // The clear label needs both a lookup and a value.
            P_Clear.Visible = ItemLookup != null && Value != null;
            TB_Text.ReadOnly = ItemLookup == null || _readOnly;

            // WinForms docks children from the last index to the first, so index 1 keeps P_Clear
            // docked just left of P_Button, with the text box filling the rest.
            P_Clear.Parent.Controls.SetChildIndex(P_Clear, 1);
        }

        #endregion

        #region Events handlers

        private void TB_Text_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Return discards any typed text by re-displaying Value, and IsInputKey lets the text
            // box receive the key instead of the form treating it as a dialog key.
            if (e.KeyCode == Keys.Return)
            {
                RefreshDisplayValue();
                e.IsInputKey = true;
            }
        }
        private void TB_Text_GotFocus(object sender, EventArgs e)
        {
            // A null Value empties the box; otherwise the display text is reloaded and selected.
            if (Value == null)
                TB_Text.Text = string.Empty;
            else
            {
                RefreshDisplayValue();
                TB_Text.SelectAll();
            }
        }
        private void TB_Text_LostFocus(object sender, EventArgs e)
        {
            // Not forced, so the text is refreshed only once no child of this control holds focus.
            RefreshText(false);
        }
        private void L_Button_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;

            m_mouseDown = true;
            ChangeStyle(sender as Control);
        }
        private void L_Button_MouseUp(object sender, MouseEventArgs e)
        {
            // Releases that did not follow a left press are ignored.
            if (!m_mouseDown)
                return;

            m_mouseDown = false;
            ChangeStyle(sender as Control);
        }
        private void L_Button_MouseEnter(object sender, EventArgs e)
        {
            m_mouseOver = true;
            ChangeStyle(sender as Control);
        }
        private void L_Button_MouseLeave(object sender, EventArgs e)
        {
            m_mouseOver = false;
            ChangeStyle(sender as Control);
        }
        /// <summary>
        /// A press overrides hover. With neither, the label takes P_Button's back color, which the
        /// BackColorChanged handler keeps equal to this control's BackColor.
        /// </summary>
        private void ChangeStyle(Control control)
        {
            if (control != null)
            {
                if (m_mouseDown)
                    control.BackColor = System.Drawing.Color.FromArgb(207, 230, 252);
                else if (m_mouseOver)
                    control.BackColor = System.Drawing.Color.FromArgb(254, 254, 254);
                else
                    control.BackColor = P_Button.BackColor;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Only the designer container is disposed here; base.Dispose disposes the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the text panel, which fills the control, and two 25-pixel frames docked right
        /// that draw only their top, bottom and right edges.
        /// </summary>
        private void InitializeComponent()
        {
            this.P_TextBox = new FenraNix.UI.WinForms.Controls.Panels.FrameControl();
            this.TB_Text = new System.Windows.Forms.TextBox();
            this.P_Button = new FenraNix.UI.WinForms.Controls.Panels.FrameControl();
            this.L_Button = new System.Windows.Forms.Label();
            this.P_Clear = new FenraNix.UI.WinForms.Controls.Panels.FrameControl();
            this.L_Clear = new System.Windows.Forms.Label();
            this.P_TextBox.SuspendLayout();
            this.P_Button.SuspendLayout();
            this.P_Clear.SuspendLayout();
            this.SuspendLayout();
            // 
            // P_TextBox
            // 
            this.P_TextBox.BackColor = System.Drawing.Color.White;
            this.P_TextBox.Controls.Add(this.TB_Text);
            this.P_TextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.P_TextBox.Location = new System.Drawing.Point(0, 0);
            this.P_TextBox.Name = "P_TextBox";
            this.P_TextBox.Padding = new System.Windows.Forms.Padding(3);
            this.P_TextBox.ShowBorder = true;
            this.P_TextBox.Size = new System.Drawing.Size(100, 21);
            this.P_TextBox.TabIndex = 0;
            // 
            // TB_Text
            // 
            this.TB_Text.BackColor = System.Drawing.Color.White;
            this.TB_Text.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.TB_Text.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TB_Text.Location = new System.Drawing.Point(4, 4);
            this.TB_Text.Name = "TB_Text";
            this.TB_Text.Size = new System.Drawing.Size(92, 13);
            this.TB_Text.TabIndex = 2;
            // 
            // P_Button
            // 
            this.P_Button.BackColor = System.Drawing.Color.FromArgb(240, 240, 240);
            this.P_Button.Edges = FenraNix.UI.WinForms.Controls.Panels.FrameControlEdge.Top | FenraNix.UI.WinForms.Controls.Panels.FrameControlEdge.Bottom | FenraNix.UI.WinForms.Controls.Panels.FrameControlEdge.Right;
            this.P_Button.Controls.Add(this.L_Button);
            this.P_Button.Dock = System.Windows.Forms.DockStyle.Right;
            this.P_Button.Location = new System.Drawing.Point(125, 0);
            this.P_Button.Name = "P_Button";
            this.P_Button.ShowBorder = true;
            this.P_Button.Size = new System.Drawing.Size(25, 21);
            this.P_Button.TabIndex = 1;
            // 
            // L_Button
            // 
            this.L_Button.Dock = System.Windows.Forms.DockStyle.Fill;
            this.L_Button.ForeColor = System.Drawing.Color.Gray;
            this.L_Button.Location = new System.Drawing.Point(0, 1);
            this.L_Button.Name = "L_Button";
            this.L_Button.Size = new System.Drawing.Size(24, 19);
            this.L_Button.TabIndex = 0;
            this.L_Button.Text = "...";
            this.L_Button.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // P_Clear
            // 
            this.P_Clear.BackColor = System.Drawing.Color.FromArgb(240, 240, 240);
            this.P_Clear.Edges = FenraNix.UI.WinForms.Controls.Panels.FrameControlEdge.Top | FenraNix.UI.WinForms.Controls.Panels.FrameControlEdge.Bottom | FenraNix.UI.WinForms.Controls.Panels.FrameControlEdge.Right;
            this.P_Clear.Controls.Add(this.L_Clear);
            this.P_Clear.Dock = System.Windows.Forms.DockStyle.Right;
            this.P_Clear.Location = new System.Drawing.Point(100, 0);
            this.P_Clear.Name = "P_Clear";
            this.P_Clear.ShowBorder = true;
            this.P_Clear.Size = new System.Drawing.Size(25, 21);
            this.P_Clear.TabIndex = 2;
            // 
            // L_Clear
            // 
            this.L_Clear.Dock = System.Windows.Forms.DockStyle.Fill;
            this.L_Clear.ForeColor = System.Drawing.Color.Gray;
            this.L_Clear.Location = new System.Drawing.Point(0, 1);
            this.L_Clear.Name = "L_Clear";
            this.L_Clear.Padding = new System.Windows.Forms.Padding(0, 0, 0, 2);
            this.L_Clear.Size = new System.Drawing.Size(24, 19);
            this.L_Clear.TabIndex = 0;
            this.L_Clear.Text = "x";
            this.L_Clear.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // LookupEditControl
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.P_TextBox);
            this.Controls.Add(this.P_Clear);
            this.Controls.Add(this.P_Button);
            this.MinimumSize = new System.Drawing.Size(150, 21);
            this.Name = "LookupEditControl";
            this.Size = new System.Drawing.Size(150, 21);
            this.P_TextBox.ResumeLayout(false);
            this.P_TextBox.PerformLayout();
            this.P_Button.ResumeLayout(false);
            this.P_Clear.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
