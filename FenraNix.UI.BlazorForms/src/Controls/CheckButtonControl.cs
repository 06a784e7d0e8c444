/*
 * A button that flips Checked on each accepted click before raising Click, and raises
 * CheckedChanged only when the value actually changes.
 */
namespace FenraNix.UI.BlazorForms.Controls;

public class CheckButtonControl : ButtonControl, ICheckButtonControl
{
    private bool _checked;

    public bool Checked
    {
        get => _checked;
        set
        {
            if (SetValue(ref _checked, value))
                CheckedChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public event EventHandler? CheckedChanged;

    /// <summary>
    /// The guard is repeated here so a disabled or hidden button is not toggled.
    /// </summary>
    protected override void OnClick()
    {
        if (!IsEnabled || !IsVisible)
            return;

        Checked = !Checked;
        base.OnClick();
    }
}
