/*
 * Declares a callback for controls that react to browser window resizing.
 */
using System.ComponentModel;

namespace FenraNix.UI.BlazorForms.Controls;

[EditorBrowsable(EditorBrowsableState.Never)]
public interface IResponsiveWebControl
{
    void OnBrowserWindowSizeChanged();
}
