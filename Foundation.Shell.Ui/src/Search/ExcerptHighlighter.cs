using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Controls;

namespace Foundation.Shell.Ui.Search;

public static class ExcerptHighlighter
{
    public static readonly DependencyProperty MarkedTextProperty =
        DependencyProperty.RegisterAttached("MarkedText", typeof(string), typeof(ExcerptHighlighter),
            new PropertyMetadata(null, OnMarkedTextChanged));

    public static string? GetMarkedText(DependencyObject obj) => (string?)obj.GetValue(MarkedTextProperty);
    public static void SetMarkedText(DependencyObject obj, string? value) => obj.SetValue(MarkedTextProperty, value);

    private static void OnMarkedTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not TextBlock tb) return;
        // Clearing happens before the value check, so null, empty or non-string values leave the
        // block empty rather than showing stale runs.
        tb.Inlines.Clear();

        if (e.NewValue is not string text || string.IsNullOrEmpty(text)) return;

        var accent = tb.TryFindResource("Brush.Accent.Default") as Brush;

        int index = 0;
        while (index < text.Length)
        {
            int open = text.IndexOf('\u0001', index);
            if (open < 0)
            {
                tb.Inlines.Add(new Run(text[index..]));
                break;
            }

            if (open > index)
                tb.Inlines.Add(new Run(text[index..open]));

            int close = text.IndexOf('\u0002', open + 1);
            if (close < 0) close = text.Length;

            var highlight = new Run(text[(open + 1)..close])
            {
                FontWeight = FontWeights.SemiBold,
            };
            if (accent is not null)
                highlight.Foreground = accent;

            tb.Inlines.Add(highlight);

            // Steps past the closing marker, so neither marker character ever appears in a run.
            index = close < text.Length ? close + 1 : text.Length;
        }
    }
}
