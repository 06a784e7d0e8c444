/*
 * Wraps a single-line text box as an edit control whose Value is its Text. It raises ValueChanged
 * on every text change, including changes set through Value.
 */
using System;
using System.Windows.Forms;
using FenraNix.UI.Annotations;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Editors;

namespace FenraNix.UI.WinForms.Controls.Editors;

public class TextEditControl : TextBox, ITextEditControl
{
    public event EventHandler ValueChanged;

    public IControlVisualController VisualController { get; }

    object IEditControl.Value
    {
        get => Value;
        // The cast throws InvalidCastException for any non-string value; null passes through.
        set => Value = (string)value;
    }

    public string Value
    {
        get => Text;
        set => Text = value;
    }
    public int MaximumLength
    {
        get => MaxLength;
        set => MaxLength = value;
    }
    public bool IsPassword
    {
        get => PasswordChar != '\0';
        // Password mode is on whenever a password character is set, and turning it off clears the
        // character to the null character.
        set => PasswordChar = value ? '●' : '\0';
    }

    public string Placeholder { get; set; }
    public UIAlignment Alignment
    {
        get => TextAlign.ToUIAlignment();
        set => TextAlign = value.ToHorizontalAlignment();
    }
    /// <summary>
    /// The keyboard hint is fixed at Default, and assignments to it are ignored.
    /// </summary>
    UIKeyboard ITextEditControl.Keyboard { get => UIKeyboard.Default; set { } }

    public TextEditControl()
    {
        VisualController = new WinFormsControlInfo(this);
    }

    protected override void OnTextChanged(EventArgs e)
    {
        base.OnTextChanged(e);
        ValueChanged?.Invoke(this, EventArgs.Empty);
    }

    bool IControlWithReadOnly.ReadOnly { get => ReadOnly; set => ReadOnly = value; }
}
