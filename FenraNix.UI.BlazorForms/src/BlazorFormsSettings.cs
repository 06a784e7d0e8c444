/*
 * Holds one shared, mutable settings object; user layout customization is on by default.
 */
using System.ComponentModel;

namespace FenraNix.UI.BlazorForms;

[EditorBrowsable(EditorBrowsableState.Never)]
public class BlazorFormsSettings
{
    public bool AllowUserToCustomizeLayout { get; set; } = true;

    public static BlazorFormsSettings Current { get; } = new BlazorFormsSettings();
}
