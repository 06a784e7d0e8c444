/*
 * Displays images, PDF pages, text and hex dumps in a window whose FileViewerViewModel is built
 * from the transport and path and set as the DataContext. The view model's property-change
 * notifications drive the visuals here: image scale and rotation transforms, PDF re-rendering at
 * the viewport size, hex width locking, window title and search match counts. Mouse, wheel and
 * keyboard handlers turn input into view-model calls, and image zoom keeps a chosen viewport point
 * still. Find runs in this class against the content box text or the view model's hex byte buffer.
 * Text edit mode tracks unsaved changes and asks to save before leaving edit mode or closing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Foundation.Glance.Core;
using Foundation.Shell.Transport;
using Foundation.Shell.Ui.Localization;

namespace Foundation.Shell.Ui;

public partial class FileViewerWindow : Window
{
    private readonly FileViewerViewModel _viewModel;
    /// <summary>
    /// Viewport position of the mouse press that may start a pan; null when no press is being
    /// tracked.
    /// </summary>
    private Point? _panStart;
    /// <summary>
    /// Scroll offsets captured at the press, so each move sets the offset from the start point
    /// rather than adding deltas step by step.
    /// </summary>
    private double _panStartHorizontal;
    private double _panStartVertical;
    /// <summary>
    /// Becomes true only after the pointer has moved past the system drag distance; until then the
    /// press is still treated as a click.
    /// </summary>
    private bool _panActive;
    /// <summary>
    /// Set while ScrollCurrentThumbIntoView assigns the selected thumbnail, so the SelectionChanged
    /// that assignment raises does not trigger navigation.
    /// </summary>
    private bool _suppressThumbNav;

    public FileViewerWindow(IClientTransport transport, string path)
    {
        InitializeComponent();
        _viewModel = new FileViewerViewModel(transport, path);
        DataContext = _viewModel;
        // Subscribed before any load starts, so the notifications raised by LoadAsync already
        // reach OnViewModelChanged.
        _viewModel.PropertyChanged += OnViewModelChanged;
        Loaded += async (_, _) =>
        {
            // Content must be loaded before the view can be sized. PDFs are rendered at the scroll
            // viewer's current size, while images get their scale and rotation from
            // ApplyImageVisuals.
            await _viewModel.LoadAsync();
            if (_viewModel.IsPdf)
            {
                await _viewModel.RenderCurrentPdfPageAsync(ImageScroll.ActualWidth, ImageScroll.ActualHeight);
            }
            else
            {
                ApplyImageVisuals();
            }
        };
        Closing += OnClosing;
        // Releases the view model only after the window is gone, which is after OnClosing has had
        // its chance to save.
        Closed += async (_, _) => await _viewModel.DisposeAsync();
    }

    /// <summary>
    /// Closing is a synchronous event, so cancellation has to be decided before this handler
    /// returns. It prompts only when the buffer is both dirty and in edit mode. Cancel keeps the
    /// window open, No closes without saving, and Yes saves the text box contents first.
    /// </summary>
    private void OnClosing(object? sender, CancelEventArgs e)
    {
        if (!_viewModel.IsDirty || !_viewModel.IsEditing) return;

        var resp = MessageBox.Show(this,
            string.Format(LocalizationManager.Instance["Msg_Viewer_SaveChanges_Body"], _viewModel.Title),
            LocalizationManager.Instance["Msg_Viewer_UnsavedChanges_Title"],
            MessageBoxButton.YesNoCancel,
            MessageBoxImage.Question,
            MessageBoxResult.Yes);

        if (resp == MessageBoxResult.Cancel)
        {
            e.Cancel = true;
            return;
        }
        if (resp == MessageBoxResult.Yes)
        {
            // The save is awaited by blocking, because e.Cancel must be set before the handler
            // returns. A failed save keeps the window open, so the edits are not lost.
            var ok = _viewModel.SaveAsync(ContentBox?.Text ?? string.Empty)
                .GetAwaiter().GetResult();
            if (!ok) e.Cancel = true;
        }
    }

    /// <summary>
    /// Routes each view-model property change to the visual update it affects. Names that are not
    /// listed are ignored.
    /// </summary>
    private void OnViewModelChanged(object? sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            // Any change to the bitmap, zoom mode, custom zoom or rotation rebuilds the image
            // transform.
            case nameof(FileViewerViewModel.ImageSource):
            case nameof(FileViewerViewModel.ZoomMode):
            case nameof(FileViewerViewModel.CustomZoom):
            case nameof(FileViewerViewModel.RotationDegrees):
                ApplyImageVisuals();
                break;
            case nameof(FileViewerViewModel.IsMetadataVisible):
                // The metadata panel changes the viewport width; re-apply once layout has settled.
                Dispatcher.BeginInvoke(new Action(ApplyImageVisuals), System.Windows.Threading.DispatcherPriority.Background);
                break;
            case nameof(FileViewerViewModel.BackgroundMode):
                ApplyBackground();
                break;
            case nameof(FileViewerViewModel.Mode):
                // Hex dumps have fixed-width rows, so the window width is locked to one row; every
                // other mode lifts that lock.
                if (_viewModel.IsHex)
                {
                    // Wait one layout pass so the font settings are settled before we measure.
                    Dispatcher.BeginInvoke(new Action(LockToHexWidth),
                        System.Windows.Threading.DispatcherPriority.Background);
                }
                else
                {
                    UnlockWidth();
                }
                if (_viewModel.IsPdf)
                {
                    // Render the current page into the freshly-expanded image area
                    // once layout has settled.
                    Dispatcher.BeginInvoke(new Action(async () =>
                    {
                        await _viewModel.RenderCurrentPdfPageAsync(ImageScroll.ActualWidth, ImageScroll.ActualHeight);
                    }), System.Windows.Threading.DispatcherPriority.Background);
                }
                // The match count is recalculated because hex and text searches interpret the same
                // query differently.
                UpdateMatchCount();
                break;
            case nameof(FileViewerViewModel.SearchQuery):
            case nameof(FileViewerViewModel.Content):
            case nameof(FileViewerViewModel.IsSearchCaseSensitive):
            case nameof(FileViewerViewModel.IsSearchRegex):
                UpdateMatchCount();
                break;
            case nameof(FileViewerViewModel.IsEditing):
                // Keeps the text box's read-only state in step with edit mode and moves focus into
                // it when editing starts.
                if (ContentBox != null) ContentBox.IsReadOnly = !_viewModel.IsEditing;
                UpdateWindowTitle();
                if (_viewModel.IsEditing) ContentBox?.Focus();
                break;
            case nameof(FileViewerViewModel.IsDirty):
            case nameof(FileViewerViewModel.Title):
                UpdateWindowTitle();
                break;
        }
    }

    /// <summary>
    /// For example, with Title "notes.txt": when editing and clean the title is "notes.txt —
    /// editing"; once dirty it is "● notes.txt"; when not editing it is "notes.txt".
    /// </summary>
    private void UpdateWindowTitle()
    {
        // A leading dot flags unsaved changes; an "editing" suffix shows edit mode
        // while the buffer is still clean.
        var baseTitle = _viewModel.Title ?? string.Empty;
        var dirty = _viewModel.IsDirty ? "● " : string.Empty;
        var edit = _viewModel.IsEditing && !_viewModel.IsDirty ? " — editing" : string.Empty;
        Title = dirty + baseTitle + edit;
    }

    /// <summary>
    /// For PDFs the page is rendered for the new size, using the size from the event args rather
    /// than ActualWidth. For images the fit scale is recomputed against the new viewport.
    /// </summary>
    private async void OnImageScrollSizeChanged(object sender, SizeChangedEventArgs e)
    {
        if (_viewModel.IsPdf)
        {
            // The page area changed size; re-render the page at the new size.
            await _viewModel.RenderCurrentPdfPageAsync(e.NewSize.Width, e.NewSize.Height);
            return;
        }
        ApplyImageVisuals();
    }

    /// <summary>
    /// The PDF navigation and zoom handlers below all pass the scroll viewer's current size, so the
    /// view model renders for the space the page actually has.
    /// </summary>
    private async void OnPdfPrevPageClick(object sender, RoutedEventArgs e)
    {
        await _viewModel.PrevPdfPageAsync(ImageScroll.ActualWidth, ImageScroll.ActualHeight);
    }

    private async void OnPdfNextPageClick(object sender, RoutedEventArgs e)
    {
        await _viewModel.NextPdfPageAsync(ImageScroll.ActualWidth, ImageScroll.ActualHeight);
    }

    private void OnPdfPageLabelClick(object sender, MouseButtonEventArgs e)
    {
        PromptGoToPdfPage();
    }

    private async void OnPdfZoomInClick(object sender, RoutedEventArgs e)
    {
        await _viewModel.PdfZoomInAsync(ImageScroll.ActualWidth, ImageScroll.ActualHeight);
    }

    private async void OnPdfZoomOutClick(object sender, RoutedEventArgs e)
    {
        await _viewModel.PdfZoomOutAsync(ImageScroll.ActualWidth, ImageScroll.ActualHeight);
    }

    private async void OnPdfZoomResetClick(object sender, RoutedEventArgs e)
    {
        await _viewModel.PdfZoomResetAsync(ImageScroll.ActualWidth, ImageScroll.ActualHeight);
    }

    private void OnPdfPagesTabClick(object sender, RoutedEventArgs e)
    {
        _viewModel.PdfSidebarTab = "Pages";
    }

    private void OnPdfOutlineTabClick(object sender, RoutedEventArgs e)
    {
        _viewModel.PdfSidebarTab = "Outline";
    }

    /// <summary>
    /// Thumbnails load when their container is loaded, so only pages that are realised in the
    /// sidebar get rendered.
    /// </summary>
    private async void OnPdfThumbnailLoaded(object sender, RoutedEventArgs e)
    {
        if (sender is not FrameworkElement fe) return;
        if (fe.DataContext is not PdfThumbnailItem item) return;
        await _viewModel.LoadPdfThumbnailAsync(item);
    }

    private async void OnPdfThumbnailClick(object sender, MouseButtonEventArgs e)
    {
        if (sender is not FrameworkElement fe) return;
        if (fe.DataContext is not PdfThumbnailItem item) return;
        // PageIndex is zero-based while GoToPdfPageAsync takes a one-based page number, hence the
        // + 1.
        await _viewModel.GoToPdfPageAsync(item.PageIndex + 1,
            ImageScroll.ActualWidth, ImageScroll.ActualHeight);
    }

    private async void OnPdfOutlineClick(object sender, MouseButtonEventArgs e)
    {
        if (sender is not FrameworkElement fe) return;
        if (fe.DataContext is not MarkdownTocEntry entry) return;
        // Outline entries without a page index are ignored; the rest navigate to page index + 1.
        if (entry.PageIndex is not int pi) return;
        await _viewModel.GoToPdfPageAsync(pi + 1,
            ImageScroll.ActualWidth, ImageScroll.ActualHeight);
    }

    /// <summary>
    /// Marking the event handled suppresses the context menu for everything except PDFs, since its
    /// items are PDF commands.
    /// </summary>
    private void OnImageScrollContextMenuOpening(object sender, ContextMenuEventArgs e)
    {
        if (!_viewModel.IsPdf) e.Handled = true;
    }

    private void OnPdfCopyPageTextClick(object sender, RoutedEventArgs e)
    {
        CopyPdfPageText();
    }

    private void CopyPdfPageText()
    {
        if (!_viewModel.IsPdf) return;
        var text = _viewModel.GetCurrentPdfPageText();
        // An empty result means the page has no extractable text, so the status bar shows a hint
        // instead of putting an empty string on the clipboard.
        if (string.IsNullOrEmpty(text))
        {
            _viewModel.SetTransientStatus(
                "No text on this page. Use right-click → OCR… in Commander to recognise scanned PDFs.");
            return;
        }
        // Clipboard.SetText can throw when another process holds the clipboard; the failure is
        // logged and the viewer carries on.
        try { Clipboard.SetText(text); } catch (Exception ex) { Foundation.Logger.GetCommonLogger().LogWarning("[FileViewerWindow] PDF copy-text clipboard set failed: " + ex.GetType().Name + ": " + ex.Message); }
    }

    private void OnPdfSavePageAsPngClick(object sender, RoutedEventArgs e)
    {
        if (!_viewModel.IsPdf) return;
        // Saves the page bitmap currently shown.
        var saveSrc = _viewModel.ImageSource;
        // ImageSource is null until the page has been rendered; saving then has nothing to encode.
        if (saveSrc is null)
        {
            _viewModel.SetTransientStatus("Page hasn't finished rendering yet — try again in a moment.");
            return;
        }
        string defaultName = "page";
        string? dir = null;
        // The default name and folder come from the file's path. Any error while parsing the path
        // leaves the defaults "page" and no initial folder.
        try
        {
            if (!string.IsNullOrEmpty(_viewModel.Path))
            {
                defaultName = System.IO.Path.GetFileNameWithoutExtension(_viewModel.Path);
                dir = System.IO.Path.GetDirectoryName(_viewModel.Path);
            }
        }
        catch { }
        var dlg = new Microsoft.Win32.SaveFileDialog
        {
            Title = "Save page as PNG",
            Filter = "PNG image (*.png)|*.png|All files (*.*)|*.*",
            FileName = $"{defaultName}_page_{_viewModel.PdfPageNumber}.png",
            AddExtension = true,
            DefaultExt = ".png",
            OverwritePrompt = true,
        };
        // The source folder is only offered when it exists on this machine, since the path may not
        // be local.
        if (!string.IsNullOrEmpty(dir) && System.IO.Directory.Exists(dir))
            dlg.InitialDirectory = dir;
        if (dlg.ShowDialog(this) != true) return;
        try
        {
            var encoder = new System.Windows.Media.Imaging.PngBitmapEncoder();
            encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(saveSrc));
            // FileMode.Create overwrites an existing file; the dialog's OverwritePrompt has
            // already asked for confirmation.
            using (var fs = new System.IO.FileStream(dlg.FileName, System.IO.FileMode.Create))
            {
                encoder.Save(fs);
                _viewModel.SetTransientStatus($"Saved page {_viewModel.PdfPageNumber}.");
            }
        }
        catch (Exception ex)
        {
            Foundation.Logger.GetCommonLogger().LogWarning("[FileViewerWindow] PDF save-page-as-png failed: " + ex.GetType().Name + ": " + ex.Message);
            System.Windows.MessageBox.Show(this,
                "Could not save the PNG:\n\n" + ex.Message,
                "Save failed", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
        }
    }

    /// <summary>
    /// Only whitespace-trimmed integers are accepted, and other input is dropped silently. The
    /// number is passed as typed: this method does no range check against PdfPageCount.
    /// </summary>
    private async void PromptGoToPdfPage()
    {
        if (!_viewModel.IsPdf) return;
        var current = _viewModel.PdfPageNumber.ToString();
        var input = InputDialog.Prompt(
            this,
            "Go to page",
            $"Enter a page number (1 – {_viewModel.PdfPageCount}):",
            current);
        if (string.IsNullOrWhiteSpace(input)) return;
        if (!int.TryParse(input.Trim(), out var n)) return;
        await _viewModel.GoToPdfPageAsync(n, ImageScroll.ActualWidth, ImageScroll.ActualHeight);
    }

    /// <summary>
    /// Builds the image transform: scale from ComputeEffectiveScale followed by rotation. For PDFs
    /// it applies only rotation.
    /// </summary>
    private void ApplyImageVisuals()
    {
        var src = _viewModel.ImageSource;
        if (src is null || ImageHost is null) return;
        // Skip while the scroll viewport hasn't been laid out yet; fit math against a
        // zero-sized viewport would pin the zoom to a tiny value. Re-queue one
        // dispatcher tick later instead.
        if (!IsViewportMeasured())
        {
            // Queuing at Background priority runs the retry after layout, once the viewport has a
            // size; each pass re-queues until it does.
            Dispatcher.BeginInvoke(new Action(ApplyImageVisuals), System.Windows.Threading.DispatcherPriority.Background);
            return;
        }

        if (_viewModel.IsPdf)
        {
            // PDF pages are already rendered at the target size; only rotation applies here.
            ImageHost.LayoutTransform = _viewModel.RotationDegrees != 0
                ? new RotateTransform(_viewModel.RotationDegrees)
                : Transform.Identity;
            return;
        }

        // The readout and the transform both use this single computed value, so the percentage
        // shown always matches what is drawn.
        double scale = ComputeEffectiveScale(src);

        // Update the % readout (always reflects effective scale including fit-mode).
        if (ZoomReadout != null) ZoomReadout.Text = $"{Math.Round(scale * 100)}%";

        // Persist the fitted scale through CustomZoom so a later manual zoom
        // starts from the value last shown.
        if (_viewModel.ZoomMode == ZoomMode.Fit ||
            _viewModel.ZoomMode == ZoomMode.FitWidth ||
            _viewModel.ZoomMode == ZoomMode.Actual)
        {
            // After a fit, CustomZoom holds the fitted scale, so ZoomIn, ZoomOut or a wheel zoom
            // continue from what is on screen rather than from an older value.
            _viewModel.CustomZoom = scale;
        }

        // Scale comes before rotation within the LayoutTransform, and because it is a layout
        // transform the scroll extent grows with the zoomed image.
        var group = new TransformGroup();
        group.Children.Add(new ScaleTransform(scale, scale));
        if (_viewModel.RotationDegrees != 0)
            group.Children.Add(new RotateTransform(_viewModel.RotationDegrees));
        ImageHost.LayoutTransform = group;
    }

    /// <summary>
    /// A viewport is treated as measured only when both dimensions are real numbers of at least one
    /// device-independent pixel.
    /// </summary>
    private bool IsViewportMeasured()
    {
        if (ImageScroll == null) return false;
        var vw = ImageScroll.ViewportWidth;
        var vh = ImageScroll.ViewportHeight;
        if (double.IsNaN(vw) || double.IsNaN(vh)) return false;
        return vw >= 1 && vh >= 1;
    }

    /// <summary>
    /// Returns the scale factor for the current zoom mode. For example, in an 800×600 viewport a
    /// 1600×900 image gets Fit = min(0.5, 0.667) = 0.5 and FitWidth = 0.5. Rotated 90°, the same
    /// image counts as 900×1600, so Fit = min(0.889, 0.375) = 0.375. Zero sizes fall back to 1.0.
    /// </summary>
    private double ComputeEffectiveScale(BitmapSource src)
    {
        // Prefer the ScrollViewer's measured viewport; fall back to the window if it's
        // not available.
        double vw = ImageScroll?.ViewportWidth ?? ActualWidth;
        double vh = ImageScroll?.ViewportHeight ?? ActualHeight;
        // A zero or negative viewport is raised to 1 so the divisions below never yield zero or
        // negative scales.
        if (vw <= 0) vw = 1;
        if (vh <= 0) vh = 1;

        double srcW = src.PixelWidth;
        double srcH = src.PixelHeight;
        // Both 90 and 270 leave a nonzero remainder modulo 180, and 0 and 180 do not; negative
        // multiples of 90 behave the same way.
        if ((_viewModel.RotationDegrees % 180) != 0)
        {
            // 90/270 swap raw dims so fit math sees the displayed orientation.
            (srcW, srcH) = (srcH, srcW);
        }

        switch (_viewModel.ZoomMode)
        {
            case ZoomMode.Actual:
                return 1.0;
            case ZoomMode.FitWidth:
                return srcW <= 0 ? 1.0 : vw / srcW;
            case ZoomMode.Fit:
                if (srcW <= 0 || srcH <= 0) return 1.0;
                return Math.Min(vw / srcW, vh / srcH);
            case ZoomMode.Custom:
            default:
                return _viewModel.CustomZoom;
        }
    }

    /// <summary>
    /// Re-anchor the scroll viewport around a fixed point so the image zooms "from" a
    /// known spot instead of always pivoting on the top-left. <paramref name="viewportPoint"/>
    /// is the visible-window point we want to keep stable (mouse position for wheel zoom,
    /// viewport centre for buttons / keyboard).
    ///
    /// <para>Implementation: snapshot the scroll offset + extent BEFORE the scale change,
    /// run the caller's zoom assignment, then defer one dispatcher pass and re-scroll so
    /// the anchor point scales with the extent on both axes.</para>
    /// </summary>
    private void ZoomWithAnchor(Point viewportPoint, Action setNewZoom)
    {
        // Without an image or a laid-out viewport there is no extent to anchor against, so the
        // zoom is applied without scrolling.
        if (_viewModel.ImageSource is null || !IsViewportMeasured())
        {
            setNewZoom();
            return;
        }

        var oldOffsetW = ImageScroll.HorizontalOffset;
        var oldOffsetV = ImageScroll.VerticalOffset;
        var oldExtentW = ImageScroll.ExtentWidth;
        var oldExtentH = ImageScroll.ExtentHeight;

        // The anchor is converted to extent coordinates. Example: offset 100 plus point 200 gives
        // extent position 300. If the extent then doubles from 1000 to 2000, that position becomes
        // 600, and scrolling to 600 − 200 = 400 keeps the same spot under the point.
        var anchorExtentX = oldOffsetW + viewportPoint.X;
        var anchorExtentY = oldOffsetV + viewportPoint.Y;

        setNewZoom();

        // The new extent only exists after the transform has gone through layout, so the re-scroll
        // is deferred to Background priority.
        Dispatcher.BeginInvoke(new Action(() =>
        {
            var newExtentW = ImageScroll.ExtentWidth;
            var newExtentH = ImageScroll.ExtentHeight;
            // A zero extent on either side would give a zero or infinite ratio, so the offsets are
            // left unchanged.
            if (oldExtentW <= 0 || oldExtentH <= 0) return;
            if (newExtentW <= 0 || newExtentH <= 0) return;
            var ratioW = newExtentW / oldExtentW;
            var ratioH = newExtentH / oldExtentH;
            var newAnchorExtentX = anchorExtentX * ratioW;
            var newAnchorExtentY = anchorExtentY * ratioH;
            // Offsets are clamped at 0, and ScrollViewer limits them at the far end, so zooming
            // near an edge cannot scroll outside the content.
            ImageScroll.ScrollToHorizontalOffset(Math.Max(0, newAnchorExtentX - viewportPoint.X));
            ImageScroll.ScrollToVerticalOffset(Math.Max(0, newAnchorExtentY - viewportPoint.Y));
        }), System.Windows.Threading.DispatcherPriority.Background);
    }

    /// <summary>
    /// Used as the anchor for buttons and keys, so those zooms pivot on the middle of the visible
    /// area.
    /// </summary>
    private Point ViewportCenter()
    {
        if (ImageScroll == null) return new Point(0, 0);
        return new Point(ImageScroll.ViewportWidth / 2.0, ImageScroll.ViewportHeight / 2.0);
    }

    /// <summary>
    /// Replaces the scroll viewer's background for the current BackgroundMode; any mode without its
    /// own case gets the same brush as Dark.
    /// </summary>
    private void ApplyBackground()
    {
        if (ImageScroll == null) return;
        Brush brush;
        switch (_viewModel.BackgroundMode)
        {
            case BackgroundMode.Dark:
                brush = new SolidColorBrush(Color.FromRgb(0x18, 0x18, 0x18));
                break;
            case BackgroundMode.Light:
                brush = new SolidColorBrush(Color.FromRgb(0xDD, 0xDD, 0xDD));
                break;
            case BackgroundMode.Checker:
                // The checker pattern is a brush resource looked up by key in the resource tree.
                brush = (Brush)FindResource("CheckerBackground");
                break;
            default:
                brush = new SolidColorBrush(Color.FromRgb(0x18, 0x18, 0x18));
                break;
        }
        ImageScroll.Background = brush;
    }

    /// <summary>
    /// The transform is rebuilt after navigation because the new image may differ in size, and the
    /// thumbnail strip is moved to highlight the new current item.
    /// </summary>
    private async void OnPrevClick(object sender, RoutedEventArgs e)
    {
        await _viewModel.PrevAsync();
        ApplyImageVisuals();
        ScrollCurrentThumbIntoView();
    }

    private async void OnNextClick(object sender, RoutedEventArgs e)
    {
        await _viewModel.NextAsync();
        ApplyImageVisuals();
        ScrollCurrentThumbIntoView();
    }

    private void OnFitClick(object sender, RoutedEventArgs e)
    {
        // Each zoom button runs through ZoomWithAnchor with the viewport centre, so the middle of
        // the view stays in place.
        ZoomWithAnchor(ViewportCenter(), () => _viewModel.SetZoom(ZoomMode.Fit));
    }

    private void OnFitWidthClick(object sender, RoutedEventArgs e)
    {
        ZoomWithAnchor(ViewportCenter(), () => _viewModel.SetZoom(ZoomMode.FitWidth));
    }

    private void OnActualClick(object sender, RoutedEventArgs e)
    {
        ZoomWithAnchor(ViewportCenter(), () => _viewModel.SetZoom(ZoomMode.Actual));
    }

    private void OnZoomInClick(object sender, RoutedEventArgs e)
    {
        ZoomWithAnchor(ViewportCenter(), () => _viewModel.ZoomIn());
    }

    private void OnZoomOutClick(object sender, RoutedEventArgs e)
    {
        ZoomWithAnchor(ViewportCenter(), () => _viewModel.ZoomOut());
    }

    /// <summary>
    /// Rotation and background changes need no code here, because their property notifications
    /// reach OnViewModelChanged.
    /// </summary>
    private void OnRotateLeftClick(object sender, RoutedEventArgs e)
    {
        _viewModel.RotateLeft();
    }

    private void OnRotateRightClick(object sender, RoutedEventArgs e)
    {
        _viewModel.RotateRight();
    }

    private void OnBackgroundClick(object sender, RoutedEventArgs e)
    {
        _viewModel.CycleBackground();
    }

    private void OnCopyClick(object sender, RoutedEventArgs e)
    {
        CopyImageToClipboard();
    }

    private void OnInfoClick(object sender, RoutedEventArgs e)
    {
        _viewModel.ToggleMetadata();
    }

    private void OnThumbsClick(object sender, RoutedEventArgs e)
    {
        _viewModel.ToggleThumbs();
        if (_viewModel.IsThumbsVisible)
        {
            // Defer until after layout pass so ScrollIntoView has a rendered container.
            Dispatcher.BeginInvoke(new Action(ScrollCurrentThumbIntoView),
                System.Windows.Threading.DispatcherPriority.Background);
        }
    }

    /// <summary>
    /// Loaded can fire more than once for the same item as containers are re-attached, so
    /// IsLoadAttempted stops the thumbnail from being fetched again. Load errors are swallowed and
    /// the placeholder stays.
    /// </summary>
    private async void OnThumbnailLoaded(object sender, RoutedEventArgs e)
    {
        if (sender is not FrameworkElement fe) return;
        if (fe.DataContext is not ThumbnailItem item) return;
        if (item.IsLoadAttempted) return;
        try
        {
            await _viewModel.LoadThumbnailAsync(item);
        }
        catch
        {
            // Thumb load failure is non-critical — leave the placeholder in place.
        }
    }

    private async void OnThumbSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Selection changes made by ScrollCurrentThumbIntoView, or selecting the image already
        // shown (paths compared without regard to case), do not navigate.
        if (_suppressThumbNav) return;
        if (sender is not ListBox lb) return;
        if (lb.SelectedItem is not ThumbnailItem item) return;
        if (string.Equals(item.Path, _viewModel.Path, StringComparison.OrdinalIgnoreCase)) return;

        await _viewModel.NavigateAsync(item.Path);
        ApplyImageVisuals();
        ScrollCurrentThumbIntoView();
    }

    /// <summary>
    /// Finds the item marked IsCurrent, selects it and scrolls it into view. The try/finally
    /// ensures the suppression flag is cleared even if the list throws.
    /// </summary>
    private void ScrollCurrentThumbIntoView()
    {
        if (ThumbList == null) return;
        _suppressThumbNav = true;
        try
        {
            ThumbnailItem? current = null;
            foreach (var o in ThumbList.Items)
            {
                if (o is ThumbnailItem ti && ti.IsCurrent) { current = ti; break; }
            }
            if (current != null)
            {
                ThumbList.SelectedItem = current;
                ThumbList.ScrollIntoView(current);
            }
        }
        finally
        {
            _suppressThumbNav = false;
        }
    }

    private void OnCopyAllMetadataClick(object sender, RoutedEventArgs e)
    {
        // Copies the whole metadata block as text; nothing happens when no metadata is loaded, and
        // clipboard errors are ignored.
        var md = _viewModel.ImageMetadata;
        if (md is null) return;
        try { Clipboard.SetText(md.ToText()); } catch { }
    }

    private void OnCopyCoordinatesClick(object sender, RoutedEventArgs e)
    {
        // The value to copy is carried in the button's Tag; an empty or non-string Tag does
        // nothing.
        if (sender is not Button btn) return;
        var val = btn.Tag as string;
        if (string.IsNullOrEmpty(val)) return;
        try { Clipboard.SetText(val); } catch { }
    }

    private void OnOpenMapsClick(object sender, RoutedEventArgs e)
    {
        if (sender is not Button btn) return;
        var val = btn.Tag as string;
        if (string.IsNullOrEmpty(val)) return;
        try
        {
            // The Tag string is passed to the shell, which opens it with whatever handler the
            // system associates with it. Launch failures are ignored.
            Process.Start(new ProcessStartInfo { FileName = val, UseShellExecute = true });
        }
        catch { }
    }

    /// <summary>
    /// For PDFs, Ctrl+wheel zooms the page and a plain wheel can cross page boundaries. For images,
    /// only Ctrl+wheel is handled, as an anchored zoom; otherwise the ScrollViewer scrolls
    /// normally.
    /// </summary>
    private async void OnImageWheel(object sender, MouseWheelEventArgs e)
    {
        // PDF: Ctrl+wheel zooms; a plain wheel at the top/bottom edge of the page
        // moves to the previous/next page.
        if (_viewModel.IsPdf)
        {
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                e.Handled = true;
                if (e.Delta > 0) await _viewModel.PdfZoomInAsync(ImageScroll.ActualWidth, ImageScroll.ActualHeight);
                else if (e.Delta < 0) await _viewModel.PdfZoomOutAsync(ImageScroll.ActualWidth, ImageScroll.ActualHeight);
                return;
            }
            // Edge-aware paging — only intercept when the user is AT the relevant limit.
            // Scrolling with room remaining inside the page still scrolls normally.
            if (e.Delta < 0)
            {
                // The 0.5 tolerance absorbs fractional offsets, so "at the bottom" still matches
                // when the offset sits just short of ScrollableHeight.
                if (ImageScroll.VerticalOffset >= ImageScroll.ScrollableHeight - 0.5 &&
                    _viewModel.HasNextPdfPage)
                {
                    e.Handled = true;
                    await _viewModel.NextPdfPageAsync(ImageScroll.ActualWidth, ImageScroll.ActualHeight);
                    // Start reading the new page from its top.
                    ImageScroll.ScrollToVerticalOffset(0);
                }
            }
            else if (e.Delta > 0)
            {
                if (ImageScroll.VerticalOffset <= 0.5 &&
                    _viewModel.HasPrevPdfPage)
                {
                    e.Handled = true;
                    await _viewModel.PrevPdfPageAsync(ImageScroll.ActualWidth, ImageScroll.ActualHeight);
                    // Land at the bottom of the previous page when scrolling up across the boundary.
                    ImageScroll.UpdateLayout();
                    ImageScroll.ScrollToVerticalOffset(ImageScroll.ScrollableHeight);
                }
            }
            return;
        }

        if ((Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.Control) return;
        if (!_viewModel.IsImage) return;

        var anchor = e.GetPosition(ImageScroll);
        // One wheel notch multiplies the custom zoom by 1.1 or divides it by 1.1. For example, 1.0
        // becomes 1.1, and a notch the other way goes from 1.1 back to 1.0.
        var factor = e.Delta > 0 ? 1.1 : (1 / 1.1);
        ZoomWithAnchor(anchor, () => _viewModel.SetCustomZoom(_viewModel.CustomZoom * factor));
        e.Handled = true;
    }

    /// <summary>
    /// Records a possible pan start for images only. Panning does not begin until the pointer moves
    /// past the drag threshold.
    /// </summary>
    private void OnImagePanStart(object sender, MouseButtonEventArgs e)
    {
        if (!_viewModel.IsImage) return;
        // Don't start a pan from a slider.
        if (e.OriginalSource is Slider) return;
        _panStart = e.GetPosition(ImageScroll);
        _panStartHorizontal = ImageScroll.HorizontalOffset;
        _panStartVertical = ImageScroll.VerticalOffset;
        _panActive = false;
    }

    private void OnImagePanMove(object sender, MouseEventArgs e)
    {
        if (_panStart is null) return;
        // If the button was released outside this element, no up event arrived, so the pending pan
        // is dropped on the next move.
        if (e.LeftButton != MouseButtonState.Pressed)
        {
            _panStart = null;
            _panActive = false;
            return;
        }
        var current = e.GetPosition(ImageScroll);
        var dx = current.X - _panStart.Value.X;
        var dy = current.Y - _panStart.Value.Y;

        if (!_panActive)
        {
            // Movement within the system drag distance on both axes keeps this a click. Once
            // either axis passes it, the mouse is captured so the pan keeps tracking outside the
            // viewer.
            if (Math.Abs(dx) < SystemParameters.MinimumHorizontalDragDistance &&
                Math.Abs(dy) < SystemParameters.MinimumVerticalDragDistance)
                return;
            _panActive = true;
            ImageScroll.CaptureMouse();
            ImageScroll.Cursor = Cursors.SizeAll;
        }

        // Subtracting the delta makes the image follow the pointer: dragging right by 50 moves the
        // horizontal offset 50 toward the left edge.
        ImageScroll.ScrollToHorizontalOffset(_panStartHorizontal - dx);
        ImageScroll.ScrollToVerticalOffset(_panStartVertical - dy);
    }

    private void OnImagePanEnd(object sender, MouseButtonEventArgs e)
    {
        if (_panActive)
        {
            ImageScroll.ReleaseMouseCapture();
            ImageScroll.Cursor = Cursors.Arrow;
        }
        _panStart = null;
        _panActive = false;
    }

    /// <summary>
    /// Keys are checked in a fixed order: Escape, edit and save, search, PDF keys, then image keys.
    /// For a PDF the method returns after its own switch, so image shortcuts never apply to PDFs.
    /// </summary>
    private async void OnWindowPreviewKeyDown(object sender, KeyEventArgs e)
    {
        bool ctrl = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
        bool shift = (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;

        // ESC: if the find bar is open, close it; otherwise close the viewer window.
        if (e.Key == Key.Escape)
        {
            // Escape first closes the find bar if it is open and only closes the window when the
            // bar is already hidden.
            if (_viewModel.IsSearchVisible)
            {
                _viewModel.IsSearchVisible = false;
                ContentBox?.Focus();
            }
            else
            {
                Close();
            }
            e.Handled = true;
            return;
        }

        // Ctrl+E toggles edit mode (text only); leaving with unsaved changes prompts to save.
        if (e.Key == Key.E && ctrl && _viewModel.IsText)
        {
            e.Handled = true;
            await ToggleEditModeAsync();
            return;
        }

        // Ctrl+S saves while editing.
        if (e.Key == Key.S && ctrl && _viewModel.IsEditing)
        {
            e.Handled = true;
            await SaveCurrentBufferAsync();
            return;
        }

        // Ctrl+F (text/hex) opens search and focuses the query box.
        if (e.Key == Key.F && ctrl)
        {
            if (_viewModel.IsText || _viewModel.IsHex)
            {
                _viewModel.IsSearchVisible = true;
                // Focus is set after layout so the search box exists and is visible once
                // IsSearchVisible has taken effect.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    SearchBox?.Focus();
                    SearchBox?.SelectAll();
                }), System.Windows.Threading.DispatcherPriority.Background);
                e.Handled = true;
                return;
            }
        }

        // F3 / Shift+F3 = Find Next / Previous (text + hex).
        if (e.Key == Key.F3)
        {
            if (_viewModel.IsText || _viewModel.IsHex)
            {
                if (shift) FindPrev(); else FindNext();
                e.Handled = true;
                return;
            }
        }

        // Enter (with find bar open) = next, matching most find boxes.
        if (e.Key == Key.Enter && _viewModel.IsSearchVisible)
        {
            if (_viewModel.IsText || _viewModel.IsHex)
            {
                if (shift) FindPrev(); else FindNext();
                e.Handled = true;
                return;
            }
        }

        // Down / Up (with find bar open) = next / previous match.
        if (_viewModel.IsSearchVisible)
        {
            if (_viewModel.IsText || _viewModel.IsHex)
            {
                if (e.Key == Key.Down)
                {
                    FindNext();
                    e.Handled = true;
                    return;
                }
                if (e.Key == Key.Up)
                {
                    FindPrev();
                    e.Handled = true;
                    return;
                }
            }
        }

        // PageDown / PageUp = PDF next / previous page.
        if (_viewModel.IsPdf)
        {
            switch (e.Key)
            {
                case Key.PageDown:
                    e.Handled = true;
                    await _viewModel.NextPdfPageAsync(ImageScroll.ActualWidth, ImageScroll.ActualHeight);
                    return;
                case Key.PageUp:
                    e.Handled = true;
                    await _viewModel.PrevPdfPageAsync(ImageScroll.ActualWidth, ImageScroll.ActualHeight);
                    return;
                case Key.Home:
                    e.Handled = true;
                    await _viewModel.GoToPdfPageAsync(1, ImageScroll.ActualWidth, ImageScroll.ActualHeight);
                    return;
                case Key.End:
                    e.Handled = true;
                    await _viewModel.GoToPdfPageAsync(_viewModel.PdfPageCount, ImageScroll.ActualWidth, ImageScroll.ActualHeight);
                    return;
                // Ctrl+G is matched here, ahead of any plain G handling, because of the case
                // guard.
                case Key.G when ctrl:
                    e.Handled = true;
                    PromptGoToPdfPage();
                    return;
                case Key.OemPlus:
                case Key.Add:
                    e.Handled = true;
                    await _viewModel.PdfZoomInAsync(ImageScroll.ActualWidth, ImageScroll.ActualHeight);
                    return;
                case Key.OemMinus:
                case Key.Subtract:
                    e.Handled = true;
                    await _viewModel.PdfZoomOutAsync(ImageScroll.ActualWidth, ImageScroll.ActualHeight);
                    return;
                case Key.D0:
                case Key.NumPad0:
                    e.Handled = true;
                    await _viewModel.PdfZoomResetAsync(ImageScroll.ActualWidth, ImageScroll.ActualHeight);
                    return;
                case Key.C when ctrl:
                    e.Handled = true;
                    CopyPdfPageText();
                    return;
            }
            return;
        }

        if (!_viewModel.IsImage) return;

        switch (e.Key)
        {
            case Key.F:
                ZoomWithAnchor(ViewportCenter(), () => _viewModel.SetZoom(ZoomMode.Fit));
                e.Handled = true;
                break;
            case Key.W when !ctrl:
                ZoomWithAnchor(ViewportCenter(), () => _viewModel.SetZoom(ZoomMode.FitWidth));
                e.Handled = true;
                break;
            case Key.D1:
            case Key.NumPad1:
                ZoomWithAnchor(ViewportCenter(), () => _viewModel.SetZoom(ZoomMode.Actual));
                e.Handled = true;
                break;
            case Key.OemPlus:
            case Key.Add:
                ZoomWithAnchor(ViewportCenter(), () => _viewModel.ZoomIn());
                e.Handled = true;
                break;
            case Key.OemMinus:
            case Key.Subtract:
                ZoomWithAnchor(ViewportCenter(), () => _viewModel.ZoomOut());
                e.Handled = true;
                break;
            case Key.OemOpenBrackets:
                _viewModel.RotateLeft();
                e.Handled = true;
                break;
            case Key.OemCloseBrackets:
                _viewModel.RotateRight();
                e.Handled = true;
                break;
            case Key.B:
                _viewModel.CycleBackground();
                e.Handled = true;
                break;
            case Key.I:
                // Toggle the metadata panel.
                _viewModel.ToggleMetadata();
                e.Handled = true;
                break;
            case Key.T:
                // The T key reuses the thumbnail button's handler, which also defers scrolling to
                // the current thumbnail.
                OnThumbsClick(this, e);
                e.Handled = true;
                break;
            case Key.Left:
                e.Handled = true;
                await _viewModel.PrevAsync();
                ApplyImageVisuals();
                ScrollCurrentThumbIntoView();
                break;
            case Key.Right:
                e.Handled = true;
                await _viewModel.NextAsync();
                ApplyImageVisuals();
                ScrollCurrentThumbIntoView();
                break;
            case Key.C when ctrl:
                CopyImageToClipboard();
                e.Handled = true;
                break;
        }
    }

    /// <summary>
    /// Copies the displayed bitmap, which for PDFs is the rendered page; clipboard failures are
    /// ignored.
    /// </summary>
    private void CopyImageToClipboard()
    {
        var src = _viewModel.ImageSource;
        if (src is null) return;
        try { Clipboard.SetImage(src); } catch { }
    }

    // ---- Search ----
    private void OnSearchBoxKeyDown(object sender, KeyEventArgs e)
    {
        bool shift = (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;
        switch (e.Key)
        {
            case Key.Enter when !shift:
                FindNext();
                e.Handled = true;
                break;
            case Key.Enter when shift:
                FindPrev();
                e.Handled = true;
                break;
            case Key.F3 when !shift:
                FindNext();
                e.Handled = true;
                break;
            case Key.F3 when shift:
                FindPrev();
                e.Handled = true;
                break;
            case Key.Escape:
                _viewModel.IsSearchVisible = false;
                ContentBox?.Focus();
                e.Handled = true;
                break;
        }
    }

    private void OnSearchNextClick(object sender, RoutedEventArgs e) => FindNext();
    private void OnSearchPrevClick(object sender, RoutedEventArgs e) => FindPrev();
    private void OnSearchCloseClick(object sender, RoutedEventArgs e)
    {
        _viewModel.IsSearchVisible = false;
        ContentBox?.Focus();
    }

    private void FindNext() => DoFind(forward: true);
    private void FindPrev() => DoFind(forward: false);

    /// <summary>
    /// An empty query, or no content box, clears the status. Hex mode searches bytes; every other
    /// mode searches the text box contents.
    /// </summary>
    private void DoFind(bool forward)
    {
        var q = _viewModel.SearchQuery;
        if (string.IsNullOrEmpty(q) || ContentBox is null)
        {
            if (SearchStatus != null) SearchStatus.Text = string.Empty;
            return;
        }

        if (_viewModel.IsHex)
        {
            FindInHex(q, forward);
            return;
        }

        FindInText(q, forward);
    }

    /// <summary>
    /// Plain-text find starts from the current selection, so repeated calls step through matches.
    /// After the first match is selected, the next search begins just past it.
    /// </summary>
    private void FindInText(string q, bool forward)
    {
        var content = ContentBox!.Text;
        if (content.Length == 0) { SetFindStatus("No matches"); return; }

        if (_viewModel.IsSearchRegex)
        {
            FindInTextRegex(q, content, forward);
            return;
        }

        var cmp = _viewModel.IsSearchCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
        bool wrapped = false;
        int pos;
        if (forward)
        {
            int from = ContentBox.SelectionStart + ContentBox.SelectionLength;
            // A selection end beyond the text, which can happen after the content shrinks,
            // restarts the search from the start.
            if (from > content.Length) from = 0;
            pos = content.IndexOf(q, from, cmp);
            // When nothing lies ahead, the search restarts at 0 and the status shows "wrapped",
            // even if it lands on the same single match.
            if (pos < 0) { pos = content.IndexOf(q, 0, cmp); wrapped = true; }
        }
        else
        {
            // Backwards search looks before the selection start. At position 0 it wraps to the end
            // of the text.
            int from = ContentBox.SelectionStart - 1;
            if (from < 0) from = content.Length - 1;
            from = Math.Min(from, content.Length - 1);
            pos = content.LastIndexOf(q, from, from + 1, cmp);
            if (pos < 0) { pos = content.LastIndexOf(q, content.Length - 1, content.Length, cmp); wrapped = true; }
        }

        if (pos < 0)
        {
            SetFindStatus("No matches");
            return;
        }

        ContentBox.Select(pos, q.Length);
        int line = ContentBox.GetLineIndexFromCharacterIndex(pos);
        // Scrolling to three lines above the match leaves some context visible above it.
        ContentBox.ScrollToLine(Math.Max(0, line - 3));
        FocusContentForHighlight();
        // Rank and total both use the same non-overlapping scan, so the status reads, for example,
        // "3 of 10".
        var totalText = CountTextMatches(content, q, cmp);
        var rankText = TextMatchRank(content, q, pos, cmp);
        SetFindStatus(FormatMatchStatus(rankText, totalText, wrapped));
    }

    /// <summary>
    /// Regex find gathers every non-empty match and then chooses one relative to the caret. An
    /// invalid pattern reports "Invalid regex" instead of throwing.
    /// </summary>
    private void FindInTextRegex(string pattern, string content, bool forward)
    {
        Regex rx;
        try
        {
            var opts = RegexOptions.CultureInvariant | RegexOptions.Compiled;
            if (!_viewModel.IsSearchCaseSensitive) opts |= RegexOptions.IgnoreCase;
            rx = new Regex(pattern, opts);
        }
        catch (ArgumentException)
        {
            SetFindStatus("Invalid regex");
            return;
        }

        var matchesAll = rx.Matches(content);
        var list = new List<Match>(matchesAll.Count);
        // Zero-length matches, such as those from "a*", are dropped so they neither select nothing
        // nor count; the match counter drops them too.
        foreach (Match m in matchesAll) if (m.Length > 0) list.Add(m);
        if (list.Count == 0) { SetFindStatus("No matches"); return; }

        int cursor = ContentBox!.SelectionStart;
        bool wrapped = false;
        Match? target;
        int rank; // 1-based position within `list`
        if (forward)
        {
            // The next match must start at least one character past the caret, or past the
            // selection end. Example: a selection at 10 of length 5 needs a match at 15 or later,
            // and a bare caret at 10 needs 11 or later.
            int searchFrom = cursor + Math.Max(1, ContentBox.SelectionLength);
            int pickIdx = -1;
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Index >= searchFrom) { pickIdx = i; break; }
            }
            if (pickIdx >= 0)
            {
                target = list[pickIdx];
                rank = pickIdx + 1;
            }
            else
            {
                target = list[0];
                rank = 1;
                wrapped = true;
            }
        }
        else
        {
            int pickIdx = -1;
            for (int i = list.Count - 1; i >= 0; i--)
            {
                // Backwards picks the last match starting strictly before the caret. If there is
                // none, it wraps to the final match and its rank equals the total.
                if (list[i].Index < cursor) { pickIdx = i; break; }
            }
            if (pickIdx >= 0)
            {
                target = list[pickIdx];
                rank = pickIdx + 1;
            }
            else
            {
                target = list[list.Count - 1];
                rank = list.Count;
                wrapped = true;
            }
        }

        ContentBox.Select(target!.Index, target.Length);
        var line = ContentBox.GetLineIndexFromCharacterIndex(target.Index);
        ContentBox.ScrollToLine(Math.Max(0, line - 3));
        FocusContentForHighlight();

        SetFindStatus(FormatMatchStatus(rank, list.Count, wrapped));
    }

    /// <summary>
    /// Searches the raw byte buffer. The caret's position in the dump text is mapped to a byte
    /// offset, and the search runs from there with one wrap to the opposite end.
    /// </summary>
    private void FindInHex(string q, bool forward)
    {
        var needle = ResolveHexNeedle(q, out var isHexPair);
        if (needle.Length == 0) { SetFindStatus("No matches"); return; }
        // Byte patterns given in hex are always matched exactly; case folding only applies to text
        // queries when the search is not case-sensitive.
        bool insensitive = !isHexPair && !_viewModel.IsSearchCaseSensitive;

        int currentByte = TextPositionToByteOffset(ContentBox!.SelectionStart);
        int start;
        if (forward)
        {
            // The search starts one byte past the current byte, or past the whole selected match,
            // so repeating Next never lands on the same hit again or inside it.
            start = currentByte < 0 ? 0 : currentByte + (ContentBox.SelectionLength > 0 ? needle.Length : 1);
        }
        else
        {
            // Backwards from the header starts at the last offset where the needle still fits;
            // otherwise it starts one byte before the current one.
            int max = _viewModel.HexBuffer.Length - needle.Length;
            start = currentByte < 0 ? max : currentByte - 1;
        }

        // A start before byte 0, or a forward start past the last fitting offset, has nothing left
        // on that side, so it wraps instead of being clamped back onto the current match.
        int hit = start < 0 || (forward && start > _viewModel.HexBuffer.Length - needle.Length)
            ? -1 : FindBytesInBuffer(needle, start, forward, insensitive);
        bool wrapped = false;
        if (hit < 0)
        {
            // The wrap runs a full scan from the opposite end; a needle longer than the buffer
            // gives -1 from both scans.
            int wrap = forward ? 0 : _viewModel.HexBuffer.Length - needle.Length;
            hit = FindBytesInBuffer(needle, wrap, forward, insensitive);
            wrapped = true;
        }

        if (hit < 0)
        {
            SetFindStatus("No matches");
            return;
        }

        // The match is highlighted in the ASCII column, so its selection start maps back to the
        // same byte through TextPositionToByteOffset on the next search.
        HighlightHexMatch(hit, needle.Length);

        var totalHex = CountHexMatches(needle, isHexPair);
        var rankHex = HexMatchRank(needle, hit, isHexPair);
        SetFindStatus(FormatMatchStatus(rankHex, totalHex, wrapped));
    }

    /// <summary>
    /// Linear scan for the needle starting at fromByteOffset, which is clamped into [0, last
    /// fitting offset]. Returns the first hit in the chosen direction, or -1 for a missing buffer,
    /// an empty needle or a needle longer than the buffer.
    /// </summary>
    private int FindBytesInBuffer(byte[] needle, int fromByteOffset, bool forward, bool caseInsensitiveAscii)
    {
        var buffer = _viewModel.HexBuffer;
        if (buffer is null || needle is null || needle.Length == 0) return -1;
        var maxStart = buffer.Length - needle.Length;
        if (maxStart < 0) return -1;

        if (forward)
        {
            for (var i = Math.Clamp(fromByteOffset, 0, maxStart); i <= maxStart; i++)
            {
                if (BytesMatch(buffer, i, needle, caseInsensitiveAscii)) return i;
            }
        }
        else
        {
            for (var i = Math.Clamp(fromByteOffset, 0, maxStart); i >= 0; i--)
            {
                if (BytesMatch(buffer, i, needle, caseInsensitiveAscii)) return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Refreshes only the total in the status line, without moving the selection; it is called
    /// whenever the query, options, content or mode change.
    /// </summary>
    private void UpdateMatchCount()
    {
        if (SearchStatus is null) return;
        var q = _viewModel.SearchQuery;
        if (string.IsNullOrEmpty(q)) { SearchStatus.Text = string.Empty; return; }

        int total;
        if (_viewModel.IsHex)
        {
            var needle = ResolveHexNeedle(q, out var isHexPair);
            total = CountHexMatches(needle, isHexPair);
        }
        else if (_viewModel.IsText)
        {
            total = CountTextMatchesForCurrentOptions(ContentBox?.Text ?? string.Empty, q);
            // -1 is the counter's signal for a pattern that does not compile.
            if (total < 0)
            {
                SearchStatus.Text = "Invalid regex";
                return;
            }
        }
        else
        {
            // Modes other than hex and text, such as images and PDFs, have nothing to search, so
            // the count is 0.
            total = 0;
        }
        SearchStatus.Text = total == 0 ? "No matches" : $"{total} matches";
    }

    /// <summary>
    /// Counts matches for the current options; returns -1 for an invalid regex so the caller can
    /// show that instead of a number.
    /// </summary>
    private int CountTextMatchesForCurrentOptions(string content, string query)
    {
        if (string.IsNullOrEmpty(query) || string.IsNullOrEmpty(content)) return 0;
        if (_viewModel.IsSearchRegex)
        {
            try
            {
                var opts = RegexOptions.CultureInvariant;
                if (!_viewModel.IsSearchCaseSensitive) opts |= RegexOptions.IgnoreCase;
                var rx = new Regex(query, opts);
                int n = 0;
                foreach (Match m in rx.Matches(content)) if (m.Length > 0) n++;
                return n;
            }
            catch (ArgumentException)
            {
                return -1;
            }
        }
        var cmp = _viewModel.IsSearchCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
        return CountTextMatches(content, query, cmp);
    }

    /// <summary>
    /// Non-overlapping count: each hit skips past the whole query. For example, "aa" in "aaaa"
    /// counts 2, not 3.
    /// </summary>
    private static int CountTextMatches(string content, string query, StringComparison cmp)
    {
        if (string.IsNullOrEmpty(query) || string.IsNullOrEmpty(content)) return 0;
        var n = 0;
        var idx = 0;
        while ((idx = content.IndexOf(query, idx, cmp)) >= 0)
        {
            n++;
            idx += query.Length;
        }
        return n;
    }

    /// <summary>
    /// Walks the same non-overlapping sequence as CountTextMatches and returns the 1-based position
    /// of the match at matchPos, or 0 if no counted match starts there.
    /// </summary>
    private static int TextMatchRank(string content, string query, int matchPos, StringComparison cmp)
    {
        var n = 0;
        var idx = 0;
        while ((idx = content.IndexOf(query, idx, cmp)) >= 0)
        {
            n++;
            if (idx == matchPos) return n;
            idx += query.Length;
        }
        return 0;
    }

    private byte[] ResolveHexNeedle(string query, out bool isHexPair)
    {
        // Hex view: a query that parses as a byte sequence is treated as a hex pattern.
        // Anything else is searched against the raw Latin-1 bytes so the user can paste
        // plain text too.
        var pair = FileViewerViewModel.TryParseHexQuery(query);
        // isHexPair tells callers whether to match bytes exactly or allow ASCII case folding.
        isHexPair = pair is not null;
        if (pair is not null) return pair;
        // Latin-1 maps each character from U+0000 to U+00FF to a single byte of the same value, so
        // pasted text lines up byte for byte with the dump's one-byte-per-character view.
        return System.Text.Encoding.Latin1.GetBytes(query);
    }

    /// <summary>
    /// Non-overlapping byte count using the same stepping as HexMatchRank, so rank and total agree
    /// for every counted match.
    /// </summary>
    private int CountHexMatches(byte[] needle, bool isHexPair)
    {
        var buffer = _viewModel.HexBuffer;
        if (buffer is null || needle is null || needle.Length == 0) return 0;
        bool insensitive = !isHexPair && !_viewModel.IsSearchCaseSensitive;
        var n = 0;
        var i = 0;
        var max = buffer.Length - needle.Length;
        while (i <= max)
        {
            if (BytesMatch(buffer, i, needle, insensitive))
            {
                n++;
                i += needle.Length;
            }
            else
            {
                i++;
            }
        }
        return n;
    }

    /// <summary>
    /// Returns the 1-based rank of the match at matchOff within the non-overlapping scan, or 0 if
    /// the scan never starts a match exactly there.
    /// </summary>
    private int HexMatchRank(byte[] needle, int matchOff, bool isHexPair)
    {
        var buffer = _viewModel.HexBuffer;
        if (buffer is null || needle is null || needle.Length == 0) return 0;
        bool insensitive = !isHexPair && !_viewModel.IsSearchCaseSensitive;
        var n = 0;
        var i = 0;
        var max = buffer.Length - needle.Length;
        while (i <= max)
        {
            if (BytesMatch(buffer, i, needle, insensitive))
            {
                n++;
                if (i == matchOff) return n;
                i += needle.Length;
            }
            else
            {
                i++;
            }
        }
        return 0;
    }

    /// <summary>
    /// Compares needle against hay starting at idx; callers guarantee idx + needle.Length fits.
    /// With folding, only A–Z are lowered by adding 32, so 'A' (65) matches 'a' (97) while bytes
    /// above 127 must match exactly.
    /// </summary>
    private static bool BytesMatch(byte[] hay, int idx, byte[] needle, bool caseInsensitiveAscii)
    {
        for (var k = 0; k < needle.Length; k++)
        {
            byte a = hay[idx + k];
            byte b = needle[k];
            if (a != b)
            {
                if (!caseInsensitiveAscii) return false;
                if (a >= (byte)'A' && a <= (byte)'Z') a += 32;
                if (b >= (byte)'A' && b <= (byte)'Z') b += 32;
                if (a != b) return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Example: rank 3 of 10 after wrapping gives "3 of 10 · wrapped". A zero rank or total reads
    /// "No matches".
    /// </summary>
    private static string FormatMatchStatus(int rank, int total, bool wrapped)
    {
        if (total == 0 || rank == 0) return "No matches";
        var prefix = $"{rank} of {total}";
        return wrapped ? prefix + " · wrapped" : prefix;
    }

    /// <summary>
    /// Convert a 0-based character index in the rendered hex dump text into the
    /// underlying byte offset. The dump starts with a 152-character header; every
    /// following row is 76 characters: offset and gap (10), 16 hex pairs of 3 chars
    /// each (48), a separator, 16 ASCII chars, and the line break.
    /// </summary>
    private int TextPositionToByteOffset(int textPos)
    {
        const int headerLength = 152;
        const int stride = 76;
        // Example: textPos 152 + 2×76 + 13 gives idx 165, which is row 2 and column 13. That falls
        // in the hex column, so the byte is (13 − 10) / 3 = 1 and the result is 2×16 + 1 = 33.
        // Column 58 (the separator) and column 75 (the line break) snap to the row's first byte.
        int idx = textPos - headerLength;
        if (idx < 0) return -1;
        int lineNum = idx / stride;
        int colInLine = idx % stride;
        int byte0;
        if (colInLine >= 59 && colInLine < 75)
        {
            byte0 = colInLine - 59;       // ASCII column
        }
        else if (colInLine >= 10 && colInLine < 58)
        {
            byte0 = (colInLine - 10) / 3; // hex column
        }
        else
        {
            byte0 = 0; // offset or separator — snap to row start
        }
        int result = lineNum * 16 + byte0;
        if (result < 0) return -1;
        return result;
    }

    /// <summary>
    /// Select the ASCII-column characters for a match of byteLength at byteOffset and
    /// scroll the content box so the match is in view.
    /// </summary>
    private void HighlightHexMatch(int byteOffset, int byteLength)
    {
        // Example: offset 20 and length 4 give row 1 and position 4, so the selection starts at
        // 152 + 76 + 59 + 4 = 291 with length 4. For offset 14 and length 4 the match crosses into
        // the next row, so only the 2 remaining bytes of row 14's line are selected.
        int line = byteOffset / 16;
        int inLine = byteOffset % 16;
        int endByte = byteOffset + byteLength;
        int selStart = 152 + line * 76 + 59 + inLine;
        int selLen;
        if ((endByte - 1) / 16 == line)
        {
            selLen = byteLength;
        }
        else
        {
            // Match spans multiple lines: just select to the end of this row.
            selLen = 16 - inLine;
        }
        // The length is trimmed to the text that exists, so a match in a partially loaded or short
        // last row does not select past the end.
        var maxLen = ContentBox.Text.Length - selStart;
        if (selLen > maxLen) selLen = Math.Max(0, maxLen);
        ContentBox.Select(selStart, selLen);
        // Adding 2 converts the dump row to a text line, matching the 152-character header being
        // two 76-character strides. The view then scrolls three lines above the match, as in text
        // find.
        int targetLine = line + 2;
        ContentBox.ScrollToLine(Math.Max(0, targetLine - 3));
        FocusContentForHighlight();
    }

    private void FocusContentForHighlight()
    {
        if (ContentBox is null) return;
        // Focus keeps the selection highlight visible.
        Keyboard.Focus(ContentBox);
    }

    /// <summary>
    /// Does nothing before the status element exists.
    /// </summary>
    private void SetFindStatus(string message)
    {
        if (SearchStatus is null) return;
        SearchStatus.Text = message;
    }

    // Lock the window width to one hex dump row plus the window chrome. The row width is
    // measured with the content box's current font; called one dispatcher pass after the
    // mode switch so the font settings have settled.
    private void LockToHexWidth()
    {
        // A row of 75 characters (the 76-character stride minus the line break) is measured with
        // 'M' in the box's own typeface, size and DPI. That width plus padding, the scrollbar, 4
        // extra pixels and the surrounding chrome becomes the fixed width.
        if (ContentBox is null || !IsLoaded) return;

        var typeface = new Typeface(
            ContentBox.FontFamily,
            ContentBox.FontStyle,
            ContentBox.FontWeight,
            ContentBox.FontStretch);
        var pixelsPerDip = VisualTreeHelper.GetDpi(this).PixelsPerDip;

        var ft = new FormattedText(
            new string('M', 75),
            System.Globalization.CultureInfo.InvariantCulture,
            FlowDirection.LeftToRight,
            typeface,
            ContentBox.FontSize,
            Brushes.Black,
            pixelsPerDip);

        var padding = ContentBox.Padding.Left + ContentBox.Padding.Right;
        // Allow for a vertical scrollbar.
        var scrollbarW = SystemParameters.VerticalScrollBarWidth;
        // Everything outside the content box (border and other chrome).
        var chrome = (ActualWidth - ContentBox.ActualWidth);
        // If the chrome width comes out NaN or negative, for example before layout, 16 pixels are
        // used instead.
        if (double.IsNaN(chrome) || chrome < 0) chrome = 16.0;

        // Example: a 600-pixel row, 8 of padding, a 17-pixel scrollbar and 16 of chrome give
        // ceil(645) = 645, which is used for MinWidth, MaxWidth and Width alike.
        var total = Math.Ceiling(ft.Width + padding + scrollbarW + 4.0 + chrome);
        MinWidth = total;
        MaxWidth = total;
        Width = total;
    }

    private void UnlockWidth()
    {
        MinWidth = 0;
        MaxWidth = double.PositiveInfinity;
        // The current width is kept; only the constraint is lifted.
    }

    // ---- Edit mode (text files) ----
    //
    // The Edit toggle switches the content box between read-only view and editable text.
    // Ctrl+S / Save button writes the buffer through the view model.

    private async void OnEditToggleClick(object sender, RoutedEventArgs e)
    {
        await ToggleEditModeAsync();
    }

    private async void OnSaveClick(object sender, RoutedEventArgs e)
    {
        await SaveCurrentBufferAsync();
    }

    /// <summary>
    /// Toggles edit mode for text files only. Leaving edit mode with unsaved changes asks first:
    /// Cancel stays in edit mode, Yes saves and stays if the save fails, No leaves and drops the
    /// changes.
    /// </summary>
    private async Task ToggleEditModeAsync()
    {
        if (!_viewModel.IsText) return;

        if (_viewModel.IsEditing)
        {
            // Currently editing — leaving with unsaved changes prompts to save first.
            if (_viewModel.IsDirty)
            {
                var resp = MessageBox.Show(this,
                    string.Format(LocalizationManager.Instance["Msg_Viewer_SaveChanges_Body"], _viewModel.Title),
                    LocalizationManager.Instance["Msg_Viewer_UnsavedChanges_Title"],
                    MessageBoxButton.YesNoCancel,
                    MessageBoxImage.Question,
                    MessageBoxResult.Yes);
                if (resp == MessageBoxResult.Cancel) return;
                if (resp == MessageBoxResult.Yes)
                {
                    if (!await SaveCurrentBufferAsync()) return;
                }
            }
            _viewModel.ExitEditMode();
            return;
        }

        // Entering edit mode requires the file to be small enough to load whole.
        if (!_viewModel.CanEdit)
        {
            MessageBox.Show(this,
                string.Format(LocalizationManager.Instance["Msg_Viewer_TooLarge_Body"],
                              FormatSize(_viewModel.EditableSizeCap)),
                LocalizationManager.Instance["Msg_Viewer_TooLarge_Title"],
                MessageBoxButton.OK, MessageBoxImage.Information);
            return;
        }

        await _viewModel.EnterEditModeAsync();
    }

    /// <summary>
    /// Returns true when not editing, meaning there is nothing to save, so callers can treat "no
    /// save needed" as success.
    /// </summary>
    private async Task<bool> SaveCurrentBufferAsync()
    {
        if (!_viewModel.IsEditing) return true;
        return await _viewModel.SaveAsync(ContentBox?.Text ?? string.Empty);
    }

    private void OnContentBoxTextChanged(object sender, TextChangedEventArgs e)
    {
        if (!_viewModel.IsEditing) return;
        // Any text change while editing marks the buffer dirty.
        if (!_viewModel.IsDirty) _viewModel.IsDirty = true;
    }

    /// <summary>
    /// Example: 1536 bytes gives "1.5 KB" and 1048576 gives "1 MB". Values stop at GB, so larger
    /// sizes are shown as large GB numbers.
    /// </summary>
    private static string FormatSize(long bytes)
    {
        string[] units = { "B", "KB", "MB", "GB" };
        double v = bytes;
        int i = 0;
        while (v >= 1024 && i < units.Length - 1) { v /= 1024; i++; }
        return $"{v:0.#} {units[i]}";
    }

    /// <summary>
    /// Drives incremental hex/text load when the user approaches the end of the rendered
    /// content: once the scroll position is within 2 viewport-heights of the bottom edge,
    /// the next chunk is fetched.
    /// </summary>
    private async void OnContentBoxScrollChanged(object sender, ScrollChangedEventArgs e)
    {
        // Changes with no vertical movement and no extent change, such as horizontal-only scrolls,
        // are skipped.
        if (e.VerticalChange == 0 && e.ExtentHeightChange == 0) return;
        // Only load more within 2 viewport-heights of the bottom.
        if (e.ExtentHeight - (e.VerticalOffset + e.ViewportHeight) >= e.ViewportHeight * 2)
            return;

        // Only one kind of chunk is loaded, chosen by the current mode, and only while the view
        // model reports more is available.
        if (_viewModel.IsHex && _viewModel.HexCanLoadMore)
        {
            await _viewModel.LoadMoreHexAsync();
        }
        else if (_viewModel.IsText && _viewModel.TextCanLoadMore)
        {
            await _viewModel.LoadMoreTextAsync();
        }
    }
}
