/*
 * Inverts a bool for WPF bindings in both directions.
 */
using System.Globalization;
using System.Windows.Data;

namespace Foundation.Shell.Ui.Converters;

public sealed class BoolNotConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Null or non-bool input counts as false, so it yields true.
        return !(value is bool b && b);
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Here non-bool input yields false instead.
        return value is bool b && !b;
    }
}
