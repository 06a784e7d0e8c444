using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Foundation.Shell.Ui;

/// <summary>
/// "File details": name, location, size, dates, attributes, link target and version info; for
/// images also the EXIF sections the viewer shows.
/// </summary>
public sealed class FileMetadataDialog : Window
{
    public FileMetadataDialog(string path)
    {
        Title = "Details — " + Path.GetFileName(path.TrimEnd('\\', '/'));
        Width = 520;
        Height = 560;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;

        var grid = new Grid { Margin = new Thickness(12) };
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

        foreach (var (label, value) in Collect(path))
        {
            int row = grid.RowDefinitions.Count;
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            var l = new TextBlock { Text = label, FontWeight = FontWeights.SemiBold, Margin = new Thickness(0, 2, 12, 2) };
            var v = new TextBox { Text = value, IsReadOnly = true, BorderThickness = new Thickness(0), Background = null, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 2, 0, 2) };
            Grid.SetRow(l, row);
            Grid.SetRow(v, row);
            Grid.SetColumn(v, 1);
            grid.Children.Add(l);
            grid.Children.Add(v);
        }
        Content = new ScrollViewer { Content = grid, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
    }

    private static IEnumerable<(string Label, string Value)> Collect(string path)
    {
        var list = new List<(string, string)>();
        try
        {
            bool isDir = Directory.Exists(path);
            FileSystemInfo info = isDir ? new DirectoryInfo(path) : new FileInfo(path);
            list.Add(("Name", info.Name));
            list.Add(("Location", Path.GetDirectoryName(info.FullName) ?? string.Empty));
            list.Add(("Kind", isDir ? "Folder" : (string.IsNullOrEmpty(info.Extension) ? "File" : info.Extension.TrimStart('.').ToUpperInvariant() + " file")));
            if (info is FileInfo fi) list.Add(("Size", $"{fi.Length:N0} bytes"));
            list.Add(("Created", info.CreationTime.ToString("F")));
            list.Add(("Modified", info.LastWriteTime.ToString("F")));
            list.Add(("Accessed", info.LastAccessTime.ToString("F")));
            list.Add(("Attributes", info.Attributes.ToString()));
            if (info.LinkTarget is { } target) list.Add(("Link target", target));

            if (info is FileInfo file)
            {
                var version = FileVersionInfo.GetVersionInfo(file.FullName);
                if (!string.IsNullOrEmpty(version.FileVersion)) list.Add(("File version", version.FileVersion));
                if (!string.IsNullOrEmpty(version.ProductName)) list.Add(("Product", version.ProductName));
                if (!string.IsNullOrEmpty(version.CompanyName)) list.Add(("Company", version.CompanyName));
                AddImageMetadata(file, list);
            }
        }
        catch (Exception ex)
        {
            list.Add(("Error", ex.Message));
        }
        return list;
    }

    private static void AddImageMetadata(FileInfo file, List<(string, string)> list)
    {
        var ext = file.Extension.ToLowerInvariant();
        if (ext is not (".jpg" or ".jpeg" or ".png" or ".tif" or ".tiff" or ".bmp" or ".gif" or ".heic" or ".webp")) return;
        try
        {
            using var stream = File.OpenRead(file.FullName);
            var frame = BitmapDecoder.Create(stream, BitmapCreateOptions.DelayCreation, BitmapCacheOption.OnLoad).Frames[0];
            var metadata = ImageMetadataExtractor.Build(frame, file.Length);
            foreach (var section in metadata.Sections)
                foreach (var pair in section.Pairs)
                    list.Add(($"{section.Title}: {pair.Label}", pair.Value));
        }
        catch
        {
            // Not decodable as an image: the file facts above are all there is.
        }
    }
}
