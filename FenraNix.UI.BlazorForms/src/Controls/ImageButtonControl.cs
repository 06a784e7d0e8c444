/*
 * A button that starts in icon-only mode, showing no caption.
 */
namespace FenraNix.UI.BlazorForms.Controls;

public class ImageButtonControl : ButtonControl
{
    public ImageButtonControl()
    {
        IconOnly = true;
    }
}
