using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Foundation.Shell.Ui.Converters;

// True only when the row has children AND we're NOT in a grouped view.
public sealed class HasChildrenAndNotGroupedToVisibilityConverter : IMultiValueConverter
{
    public object Convert(object?[] values, Type targetType, object? parameter, CultureInfo culture)
    {
        // A missing or non-bool first value counts as no children; a missing second value counts
        // as not grouped.
        bool hasChildren = values.Length > 0 && values[0] is bool b && b;
        var grouping = values.Length > 1 && values[1] is DirGrouping g ? g : DirGrouping.None;
        // DirGrouping.None is the only mode where the expander arrow should
        // show.
        return hasChildren && grouping == DirGrouping.None
            ? Visibility.Visible
            : Visibility.Collapsed;
    }

    public object?[] ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
