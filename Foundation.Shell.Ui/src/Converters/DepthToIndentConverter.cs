using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Foundation.Shell.Ui.Converters;

/// <summary>
/// Maps an integer depth (0 = root) to a left Margin for tree indentation.
/// 16 px per level reads cleanly against the row's icon + text widths.
/// </summary>
public sealed class DepthToIndentConverter : IValueConverter
{
    private const double IndentPerLevel = 16;

    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // A value that is not an int, or a negative depth, gives no indent. Example: depth 3 gives
        // a left margin of 48.
        int depth = value is int i ? i : 0;
        if (depth < 0) depth = 0;
        return new Thickness(depth * IndentPerLevel, 0, 0, 0);
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
