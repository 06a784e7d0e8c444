using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Foundation.Shell.Ui.Converters;

/// <summary>
/// Bool → ColumnDefinition.Width. True ⇒ <see cref="PanelWidth"/>, False ⇒ 0.
/// When collapsed, the column collapses cleanly so the neighbouring column
/// reclaims all the horizontal space.
/// </summary>
public sealed class BoolToColumnWidthConverter : IValueConverter
{
    /// <summary>
    /// Width in device-independent pixels when the panel is shown.
    /// </summary>
    public const double PanelWidth = 300;
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        bool b = value is bool x && x;
        // Any value that is not a bool true, including null, collapses the column to zero.
        return b ? new GridLength(PanelWidth) : new GridLength(0);
    }
    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
