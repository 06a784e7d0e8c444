using System.ComponentModel;
using System.Windows.Media;

namespace Foundation.Shell.Ui;

/// <summary>One image in the viewer's thumbnail strip (the images of the current folder).</summary>
public sealed class ThumbnailItem : INotifyPropertyChanged
{
    private ImageSource? _thumbnail;
    private bool _isCurrent;

    public ThumbnailItem(string path) => Path = path;

    public string Path { get; }

    /// <summary>Set once a load was started, so scrolling back does not decode again.</summary>
    public bool IsLoadAttempted { get; set; }

    public bool IsCurrent
    {
        get => _isCurrent;
        set { if (_isCurrent == value) return; _isCurrent = value; OnPropertyChanged(nameof(IsCurrent)); }
    }

    public ImageSource? Thumbnail
    {
        get => _thumbnail;
        set { _thumbnail = value; OnPropertyChanged(nameof(Thumbnail)); }
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    private void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
}

/// <summary>One page in the PDF sidebar's page strip.</summary>
public sealed class PdfThumbnailItem : INotifyPropertyChanged
{
    private ImageSource? _thumbnail;

    public PdfThumbnailItem(int pageIndex) => PageIndex = pageIndex;

    /// <summary>Zero-based page index.</summary>
    public int PageIndex { get; }

    public bool IsLoadAttempted { get; set; }

    public ImageSource? Thumbnail
    {
        get => _thumbnail;
        set { _thumbnail = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Thumbnail))); }
    }

    public event PropertyChangedEventHandler? PropertyChanged;
}
