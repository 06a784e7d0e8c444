/*
 * Turns a bound string into a BitmapImage for use in templates. A string starting with "/" is
 * prefixed into an application pack URI, and a "pack:" string is used as given. Anything else,
 * including null or empty, is replaced by the folder image. If building the URI or the image
 * throws, the folder image is tried again by its full pack URI, and if that also fails the
 * converter returns null. The conversion works in one direction only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Foundation.Shell.Ui
{
    /// <summary>
    /// Loads a pack:// or absolute /Assets path as <see cref="BitmapImage"/> for DataTemplates.
    /// </summary>
    public sealed class GlyphOrPathToImageSourceConverter : IValueConverter
    {
        private const string FallbackPath = "/Assets/Finder/folders/folder.png";

        public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            string? path = value as string;
            // Values that start with neither "/" nor "pack:" use the folder image. A "pack:" value
            // is used as given.
            string config = string.IsNullOrEmpty(path)
                            || (!path.StartsWith("/", StringComparison.Ordinal)
                                && !path.StartsWith("pack:", StringComparison.OrdinalIgnoreCase))
                ? FallbackPath
                : path;

            try
            {
                Uri u = new Uri(
                    config.StartsWith("pack:", StringComparison.OrdinalIgnoreCase)
                        ? config
                        : "pack://application:,,," + (config.StartsWith("/", StringComparison.Ordinal) ? config : "/" + config),
                    UriKind.Absolute);
                return new BitmapImage(u);
            }
            catch
            {
                try
                {
                    return new BitmapImage(new Uri(
                        "pack://application:,,,/Assets/Finder/folders/folder.png",
                        UriKind.Absolute));
                }
                catch
                {
                    return null!;
                }
            }
        }

        public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
