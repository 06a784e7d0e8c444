/*
 * Hides a ScrollViewer's scroll bars by zeroing their opacity and shows them again on scrolling or
 * mouse movement. One timer per viewer hides them again after a quiet period. The bars are found
 * by walking the viewer's visual tree.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;

namespace Foundation.Shell.Ui;

/// <summary>
/// Finder-style scroll bars: hidden while idle, shown while the content scrolls or the mouse
/// moves over the viewer, hidden again a moment later.
/// </summary>
public static class OverlayScrollBars
{
    private static readonly TimeSpan HideDelay = TimeSpan.FromMilliseconds(1200);

    public static void Attach(ScrollViewer viewer)
    {
        if (viewer is null) return;
        // Each attached viewer gets its own timer, held only by these closures.
        var timer = new DispatcherTimer { Interval = HideDelay };
        timer.Tick += (_, _) =>
        {
            timer.Stop();
            SetOpacity(viewer, 0);
        };

        void Reveal()
        {
            SetOpacity(viewer, 1);
            timer.Stop();
            // Restarting the timer makes the 1200 ms count from the last scroll or mouse move, not
            // from the first.
            timer.Start();
        }

        viewer.ScrollChanged += (_, _) => Reveal();
        viewer.MouseMove += (_, _) => Reveal();
        viewer.Unloaded += (_, _) => timer.Stop();
        // The bars start hidden; if the template is not applied yet, the walk finds no bars and
        // this has no effect.
        SetOpacity(viewer, 0);
    }

    private static void SetOpacity(ScrollViewer viewer, double opacity)
    {
        foreach (var bar in FindScrollBars(viewer))
            bar.Opacity = opacity;
    }

    private static IEnumerable<ScrollBar> FindScrollBars(DependencyObject root)
    {
        int count = VisualTreeHelper.GetChildrenCount(root);
        for (int i = 0; i < count; i++)
        {
            var child = VisualTreeHelper.GetChild(root, i);
            // A bar is yielded without descending into its own children.
            if (child is ScrollBar bar)
            {
                yield return bar;
                continue;
            }
            // Nested viewers manage their own bars.
            if (child is ScrollViewer) continue;
            foreach (var nested in FindScrollBars(child))
                yield return nested;
        }
    }
}
