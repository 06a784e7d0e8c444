/*
 * Tracks the browser viewport size and passes each change on to registered responsive controls.
 * OnSizeChanged stores the new width and height before notifying every registered control, so
 * handlers read the updated values. The HashSet ignores duplicate registrations.
 */
using System.Collections.Generic;
using FenraNix.UI.BlazorForms.Controls;

namespace FenraNix.UI.BlazorForms;

public class BlazorBrowserWindow
{
    private readonly HashSet<IResponsiveWebControl> _responsiveWebControls = new HashSet<IResponsiveWebControl>();
    
    public int Width { get; private set; }
    public int Height { get; private set; }

    internal void OnSizeChanged(int width, int height)
    {
        Width = width;
        Height = height;
        
        foreach (var control in _responsiveWebControls)
            control.OnBrowserWindowSizeChanged();
    }
    
    public void RegisterSizeChanged(IResponsiveWebControl control)
    {
        _responsiveWebControls.Add(control);
    }
    public void UnregisterSizeChanged(IResponsiveWebControl control)
    {
        _responsiveWebControls.Remove(control);
    }
}
