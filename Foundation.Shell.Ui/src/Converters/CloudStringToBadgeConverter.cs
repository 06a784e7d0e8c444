using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Foundation.Shell.Ui.Converters;

/// <summary>
/// Maps cloud-state strings to the matching Finder status badge image from
/// the application resources. Returns null for a null or empty string
/// (XAML binding then shows the empty state, no badge).
/// </summary>
public sealed class CloudStringToBadgeConverter : IValueConverter
{
    /// <summary>
    /// Unknown state strings still get the plain cloud badge.
    /// </summary>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is not string s || string.IsNullOrEmpty(s)) return null;

        // Each state maps to the matching Finder status badge glyph.
        string resourceKey = s switch
        {
            "Uploading"   => "Image.Finder.Status.CloudUp",
            "Dirty"       => "Image.Finder.Status.CloudUp",
            "Downloading" => "Image.Finder.Status.CloudDown",
            "Cached"      => "Image.Finder.Status.Cloud",
            "Cloud"       => "Image.Finder.Status.Cloud",
            _             => "Image.Finder.Status.Cloud",
        };
        // Returns null when there is no running Application or the resource is missing or is not
        // an ImageSource.
        return Application.Current?.TryFindResource(resourceKey) as ImageSource;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
