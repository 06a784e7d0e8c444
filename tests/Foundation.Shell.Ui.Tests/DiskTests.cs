/*
 * Tests the disk map and storage views on sandbox trees. DiskScanner builds a size tree in which
 * folders are summed and children are ordered largest first; it also reports progress and honours
 * cancellation. SquarifiedTreemap turns weights into non-overlapping rectangles whose areas equal
 * the weights. StorageAnalyzer sorts bytes into categories by extension. Every tree also holds a
 * symbolic link to its first file, and neither scan nor analysis counts it.
 */
using System.Windows;
using Foundation.Shell.Ui.DiskMap;
using Foundation.Shell.Ui.Storage;
using Xunit;

namespace Foundation.Shell.Ui.Tests;

public sealed class DiskTests
{
    private static string Sized(params (string, int)[] files)
    {
        // Each file is filled with that many 'x' characters, so the sizes are exact.
        var root = Sandbox.Tree(files.Select(f => (f.Item1, new string('x', f.Item2))).ToArray());
        File.CreateSymbolicLink(root + "/link", root + "/" + files[0].Item1); // not followed or counted
        return root;
    }

    [Fact]
    public async Task Disk_scan_sums_folders_largest_first()
    {
        var root = Sized(("big.bin", 3000), ("docs/a.txt", 100), ("docs/deep/b.jpg", 500));
        var p = new Reports<ScanProgress>();
        var tree = await DiskScanner.ScanAsync(root, p, default);
        // Example: docs = a.txt 100 + deep/b.jpg 500 = 600, which ranks below big.bin at 3000;
        // inside docs, deep (500) comes before a.txt (100).
        Assert.Equal(new[] { ("big.bin", 3000L), ("docs", 600L) }, tree.Children.Select(c => (c.Name, c.SizeBytes)));
        Assert.Equal(new[] { "deep", "a.txt" }, tree.Children[1].Children.Select(c => c.Name));
        // The last progress report totals 3600 bytes across the three files and carries the root
        // path.
        Assert.Equal(new ScanProgress(3600, 3, 3, root), p.Last);
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => DiskScanner.ScanAsync(root, p, new CancellationToken(true)));
    }

    [Fact]
    public async Task Disk_scan_cancelled_midway_ends_cancelled_not_with_a_partial_tree()
    {
        var root = Sized(("a.bin", 10), ("d/b.bin", 20), ("d/e/c.bin", 30));
        using var cts = new CancellationTokenSource();
        // CancelOnReport cancels the token at the first node report, with a one-tick interval
        // passed in; the scan must then throw instead of returning a partial tree.
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => DiskScanner.ScanAsync(root, new Reports<ScanProgress>(), cts.Token,
            new CancelOnReport(cts), TimeSpan.FromTicks(1)));
    }

    private sealed class CancelOnReport(CancellationTokenSource cts) : IProgress<DiskNode>
    {
        public void Report(DiskNode value) => cts.Cancel();
    }

    [Fact]
    public void Squarified_layout_tiles_the_bounds_in_proportion()
    {
        // The positive weights sum to 24, which equals the area of the 6 × 4 bounds, so each
        // rectangle's area must equal its weight. The first weight, 6, takes the 3 × 2 tile at
        // (10, 20).
        var values = new double[] { 6, 6, 4, 3, 2, 2, 1, -5 };
        var r = SquarifiedTreemap.Layout(values.Select(v => (v, (object)v)).ToList(), new Rect(10, 20, 6, 4)).Select(t => t.Rect).ToList();
        Assert.Equal(new Rect(10, 20, 3, 2), r[0]);
        for (int i = 0; i < values.Length; i++)
        {
            // The expected area is the weight clamped at zero, so the -5 entry must get zero area;
            // after that entry the bounds and overlap checks stop.
            Assert.Equal(Math.Max(0, values[i]), r[i].Width * r[i].Height, 9);
            if (values[i] < 0) break; // no weight, no area
            Assert.True(r[i].X >= 10 && r[i].Y >= 20 && r[i].X + r[i].Width <= 16 + 1e-9 && r[i].Y + r[i].Height <= 24 + 1e-9);
            // Two rectangles count as not overlapping when their overlap along x or along y is at
            // most 1e-9.
            Assert.All(r.Take(i), o => Assert.True(Math.Min(r[i].X + r[i].Width, o.X + o.Width) - Math.Max(r[i].X, o.X) < 1e-9
                                                || Math.Min(r[i].Y + r[i].Height, o.Y + o.Height) - Math.Max(r[i].Y, o.Y) < 1e-9));
        }
        // A single weight of zero gets an empty rectangle rather than the whole bounds.
        Assert.True(SquarifiedTreemap.Layout(new[] { (0.0, (object)"a") }, new Rect(0, 0, 5, 5))[0].Rect.IsEmpty);
    }

    [Fact]
    public async Task Storage_analysis_sorts_bytes_by_the_last_extension()
    {
        var root = Sized(("docs/a.txt", 100), ("b.JPG", 500), ("backup.tar.gz", 50), ("x.cs", 20), ("a.txt.exe", 30), ("Makefile", 7), (".bashrc", 9), ("file.", 2));
        var p = new Reports<StorageAnalysisProgress>();
        var a = await StorageAnalyzer.AnalyzeAsync(root, p, default);
        // Traced by file: a.txt 100 in slot 0, b.JPG 500 in slot 1 with case ignored,
        // backup.tar.gz 50 by .gz, x.cs 20, and a.txt.exe 30 by .exe. Makefile, .bashrc and
        // "file." share the last slot, 7 + 9 + 2 = 18.
        Assert.Equal(new long[] { 100, 500, 0, 0, 50, 20, 30, 18 }, a.BytesByCategory);
        // 718 = 100 + 500 + 50 + 20 + 30 + 7 + 9 + 2 over 8 files; the link is not counted.
        Assert.Equal((718L, 8), (a.TotalBytes, a.FileCount));
        Assert.Equal(new StorageAnalysisProgress(718, 8, root), p.Last);
    }
}
