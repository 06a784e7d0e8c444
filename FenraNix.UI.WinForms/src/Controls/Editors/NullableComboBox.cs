/*
 * Adapts the flat combo box to an edit-control interface with a single, optionally null Value.
 * Value reads and writes the selected item or, when ValueMember is set, the selected value, and
 * null handling depends on AllowNull. Display text comes from DisplayProvider or from enum display
 * names during formatting. Ctrl+Delete clears the value when nulls are allowed.
 */
using System;
using System.Windows.Forms;
using FenraNix.UI.Components;
using FenraNix.UI.ComponentModel;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Editors;

namespace FenraNix.UI.WinForms.Controls.Editors;

public class NullableComboBox : NiceComboBox, IComboBoxEditControl
{
    public event EventHandler ValueChanged;

    public IControlVisualController VisualController { get; }

    public string IconMember { get; set; }

    public object Value
    {
        get
        {
            if (!String.IsNullOrEmpty(ValueMember))
                return SelectedValue;

            return SelectedItem;
        }
        set
        {
            // Without ValueMember the item itself is the value, and DBNull becomes no selection
            // only when AllowNull is set.
            if (String.IsNullOrEmpty(ValueMember))
            {
                SelectedItem = AllowNull && value is DBNull ? null : value;
                return;
            }

            if (value == null || value is DBNull)
            {
                // When nulls are not allowed, a current item whose value member is already null is
                // kept; otherwise the first item with a null value member is selected. If none
                // exists, control falls through and DBNull is assigned as the selected value.
                if (Items.Count > 0 && !AllowNull)
                {
                    if (SelectedItem != null)
                    {
                        var selItem = FilterItemOnProperty(SelectedItem, ValueMember ?? String.Empty);
                        if (selItem == null)
                            return;
                    }

                    for (var i = 0; i < Items.Count; i++)
                    {
                        var item = FilterItemOnProperty(Items[i], ValueMember ?? String.Empty);
                        if (item == null)
                        {
                            SelectedItem = Items[i];
                            return;
                        }
                    }
                }
                else
                {
                    // Reached when AllowNull is set or the list is empty.
                    SelectedValue = DBNull.Value;
                    return;
                }
            }

            SelectedValue = value ?? DBNull.Value;
        }
    }

    public bool ReadOnly
    {
        get { return !Enabled; }
        set { Enabled = !value; }
    }

    public IDisplayProvider DisplayProvider { get; set; }

    public bool AllowNull { get; set; }

    public NullableComboBox()
    {
        VisualController = new WinFormsControlInfo(this);
        FormattingEnabled = true;
    }

    protected override void OnFormat(ListControlConvertEventArgs e)
    {
        if (DisplayProvider != null)
            e.Value = DisplayProvider.GetName(e.Value);
        else if (e.Value != null && e.Value.GetType().IsEnum)
            e.Value = UIMemberDisplayDescriptorProvider.GetDescriptorForEnumValue(e.Value).DisplayName;

        base.OnFormat(e);
    }

    protected override void OnSelectedIndexChanged(EventArgs e)
    {
        base.OnSelectedIndexChanged(e);
        ValueChanged?.Invoke(this, EventArgs.Empty);
    }

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
        // Returning true consumes the key combination so the base control does not also handle it.
        if (AllowNull && keyData == (Keys.Control | Keys.Delete))  // Control+Delete
        {
            Value = null;
            return true;
        }

        return base.ProcessCmdKey(ref msg, keyData);
    }

    object IComboBoxEditControl.DataSource { get => DataSource; set => DataSource = value; }
    string IComboBoxEditControl.DisplayMember { get => DisplayMember; set => DisplayMember = value; }
    string IComboBoxEditControl.ValueMember { get => ValueMember; set => ValueMember = value; }
}
