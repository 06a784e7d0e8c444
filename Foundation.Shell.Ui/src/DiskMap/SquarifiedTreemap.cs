using System.Windows;

namespace Foundation.Shell.Ui.DiskMap;

public readonly record struct TreemapItem(double Value, object Tag, Rect Rect);

/// <summary>
/// Bruls-Huizing-van Wijk squarified treemap layout. Given a list of
/// (value, tag) pairs and a target rectangle, produces a list of
/// <see cref="TreemapItem"/> with rectangles that minimize the worst-case
/// aspect ratio across siblings — i.e., blocks stay close to square instead
/// of degenerating into slivers.
///
/// Pure layout — no WPF Visual / VisualTreeHelper dependency.
/// </summary>
public static class SquarifiedTreemap
{
    public static IReadOnlyList<TreemapItem> Layout(
        IReadOnlyList<(double Value, object Tag)> items,
        Rect bounds)
    {
        // Output keeps the input order and length; input need not be pre-sorted, though
        // squarifying works best on descending values.
        var results = new TreemapItem[items.Count];
        if (items.Count == 0 || bounds.Width <= 0 || bounds.Height <= 0) return results;

        double total = 0;
        // Negative values count as zero, both in the total and in each item's area.
        for (int i = 0; i < items.Count; i++) total += Math.Max(0, items[i].Value);
        if (total <= 0)
        {
            // When nothing has positive weight, every item gets Rect.Empty.
            for (int i = 0; i < items.Count; i++) results[i] = new TreemapItem(items[i].Value, items[i].Tag, Rect.Empty);
            return results;
        }

        // Area per unit of value. Example: 200×100 bounds with a total of 50 gives 400 square
        // units per unit.
        double scale = bounds.Width * bounds.Height / total;
        var remaining = bounds;
        var rowIndices = new List<int>();
        var rowAreas = new List<double>();

        int index = 0;
        while (index < items.Count)
        {
            double area = Math.Max(0, items[index].Value) * scale;
            // The row is laid along the shorter side of what remains.
            double w = Math.Min(remaining.Width, remaining.Height);

            if (rowIndices.Count == 0)
            {
                rowIndices.Add(index);
                rowAreas.Add(area);
                index++;
                continue;
            }

            double currentWorst = WorstAspect(rowAreas, w);
            rowAreas.Add(area);
            double newWorst = WorstAspect(rowAreas, w);

            // Adding to the row continues while it does not worsen the worst aspect ratio;
            // otherwise the row is fixed and the same item starts the next row.
            if (newWorst <= currentWorst)
            {
                rowIndices.Add(index);
                index++;
            }
            else
            {
                // The rejected area is removed so the placed row matches rowIndices exactly.
                rowAreas.RemoveAt(rowAreas.Count - 1);
                PlaceRow(rowIndices, rowAreas, ref remaining, items, results);
                rowIndices.Clear();
                rowAreas.Clear();
            }
        }
        if (rowIndices.Count > 0)
            PlaceRow(rowIndices, rowAreas, ref remaining, items, results);

        return results;
    }

    /// <summary>
    /// Worst aspect ratio in the candidate row, given the side <paramref name="w"/>
    /// of the row's host (the block's shortest remaining dimension).
    /// </summary>
    private static double WorstAspect(List<double> rowAreas, double w)
    {
        if (rowAreas.Count == 0 || w <= 0) return double.PositiveInfinity;
        double sum = 0, maxA = 0, minA = double.PositiveInfinity;
        foreach (var a in rowAreas)
        {
            sum += a;
            if (a > maxA) maxA = a;
            if (a < minA) minA = a;
        }
        if (sum <= 0 || minA <= 0) return double.PositiveInfinity;
        double w2 = w * w;
        double sum2 = sum * sum;
        // Worst ratio is max(w²·max/s², s²/(w²·min)). Example: w=10 and areas {50,50} give s=100,
        // so max(0.5, 2) = 2.
        return Math.Max((w2 * maxA) / sum2, sum2 / (w2 * minA));
    }

    /// <summary>
    /// Carve the row's strip from the remaining block and write per-item rects
    /// into <paramref name="result"/> at each item's original index.
    /// </summary>
    private static void PlaceRow(List<int> rowIndices,
        List<double> rowAreas,
        ref Rect remaining,
        IReadOnlyList<(double Value, object Tag)> items,
        TreemapItem[] result)
    {
        double rowSum = 0;
        foreach (var a in rowAreas) rowSum += a;
        // An all-zero row keeps default (zero) rects and leaves the remaining block unchanged.
        if (rowSum <= 0) return;

        // Vertical carve when remaining block is wider than tall, so the new
        // strip becomes a vertical column; horizontal carve otherwise.
        bool vertical = remaining.Width >= remaining.Height;
        // Strip thickness is row area over the side length. Example: a row of 400 against a height
        // of 100 gives a strip 4 wide.
        double thickness = vertical ? rowSum / remaining.Height : rowSum / remaining.Width;

        double cursor = 0;
        for (int i = 0; i < rowIndices.Count; i++)
        {
            double a = rowAreas[i];
            double length = vertical ? a / thickness : a / thickness;
            Rect r = vertical
                ? new Rect(remaining.X, remaining.Y + cursor, thickness, length)
                : new Rect(remaining.X + cursor, remaining.Y, length, thickness);
            int origIdx = rowIndices[i];
            result[origIdx] = new TreemapItem(items[origIdx].Value, items[origIdx].Tag, r);
            cursor += length;
        }

        // The strip is cut off the remaining block, clamped so its size never goes negative.
        remaining = vertical
            ? new Rect(remaining.X + thickness, remaining.Y, Math.Max(0, remaining.Width - thickness), remaining.Height)
            : new Rect(remaining.X, remaining.Y + thickness, remaining.Width, Math.Max(0, remaining.Height - thickness));
    }
}
