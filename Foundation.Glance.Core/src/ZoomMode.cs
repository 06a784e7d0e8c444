namespace Foundation.Glance.Core;

/// <summary>How a page is scaled into the viewport when its render DPI is computed.</summary>
public enum ZoomMode
{
    FitPage,
    FitWidth,
    Actual,
    Custom,
}
