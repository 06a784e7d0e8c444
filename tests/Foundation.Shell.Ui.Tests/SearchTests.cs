using Foundation.AI.Embed;
using Foundation.AI.MarkItDown;
using Foundation.AI.MarkItDown.Pdf;
using Foundation.AI.VectorStore.Zvec;
using Foundation.Shell.Ui.Search;
using Foundation.Tests.Pdf;
using Microsoft.Data.Sqlite;
using Xunit;
using static Foundation.Shell.Ui.Tests.Sandbox;

namespace Foundation.Shell.Ui.Tests;

public sealed class SearchTests : IDisposable
{
    private readonly SearchIndex _idx = new(Tree() + "/idx/s.db");

    public void Dispose() => _idx.Dispose();

    private void Put(string path, string content, long size = 10) => _idx.Upsert(new()
    {
        Path = path, Name = Path.GetFileName(path), Content = content, SizeBytes = size,
        ModifiedUtc = DateTime.UtcNow, Extension = Path.GetExtension(path),
    });

    private List<string> Find(string q, string[]? roots = null, SearchFilter? f = null) => _idx.Query(q, roots, 200, f).Select(h => h.Name).Order().ToList();

    private SearchIndexer Indexer() => new(_idx, new MarkItDownService(new IDocumentConverter[] { new PlainTextConverter(), new PdfConverter() }));

    [Fact]
    public void Index_ranks_by_bm25_marks_snippets_and_forgets_removals()
    {
        Put("/r/a/alpha.txt", "the quarterly report of sales in the north and the south");
        Put("/r/b/beta.md", "sales sales sales");
        Put("/r/b/beta.md", "sales sales sales"); // replaces the row
        var hits = _idx.Query("sales", null).ToList();
        Assert.Equal(new[] { "beta.md", "alpha.txt" }, hits.Select(h => h.Name));
        Assert.Contains("\u0001sales\u0002", hits[1].Excerpt);
        _idx.Delete("/r/b/beta.md");
        Assert.Equal(new[] { "alpha.txt" }, Find("sales"));
    }

    [Fact]
    public void Query_text_roots_and_filters_narrow_the_hits()
    {
        Put("/r/a/alpha.txt", "quarterly sales", 100);
        Put("/r/b/beta.md", "sales", SearchFilter.SmallMaxBytes);
        Put("/r/b/gamma.PNG", "sales chart", 2_000_000);
        Put("/r/bx/delta.bin", "sales");
        Assert.Equal(new[] { "alpha.txt" }, Find("quart")); // the last word is a prefix...
        Assert.Empty(Find("quart "));                         // ...unless a space ends the text
        Assert.Empty(Find("quarterly OR chart"));              // operators are plain words
        Assert.Equal(new[] { "beta.md", "gamma.PNG" }, Find("sales", new[] { "/r/b/" })); // not /r/bx
        Assert.Equal(new[] { "gamma.PNG" }, Find("sales", null, new() { Kind = SearchKind.Images }));
        Assert.Equal(new[] { "delta.bin" }, Find("sales", null, new() { Kind = SearchKind.Other }));
        Assert.Equal(new[] { "beta.md", "gamma.PNG" }, Find("sales", null, new() { Size = SearchSizeBand.Medium }));
        _idx.DeleteUnder("/r/b"); // /r/b no longer watched
        Assert.Equal(new[] { "alpha.txt", "delta.bin" }, Find("sales"));
    }

    [Fact]
    public void Watched_roots_outlive_a_schema_change()
    {
        var db = Tree() + "/s.db";
        using (var idx = new SearchIndex(db))
        {
            foreach (var r in new[] { "/r/b", "/r/a", "/r/c" }) idx.AddWatchedRoot(r);
            idx.RemoveWatchedRoot("/r/c");
            idx.Upsert(new() { Path = "/r/a/alpha.txt" });
            Assert.Equal(1, idx.Count());
        }
        using (var c = new SqliteConnection("Data Source=" + db)) { c.Open(); new SqliteCommand("PRAGMA user_version = 1", c).ExecuteNonQuery(); }
        using var reopened = new SearchIndex(db);
        Assert.Equal(0, reopened.Count());
        Assert.Equal(new[] { "/r/a", "/r/b" }, reopened.GetWatchedRoots());
    }

    [Fact]
    public async Task Indexer_converts_a_folder_and_redoes_only_what_changed()
    {
        var root = Tree(("notes.txt", "The aardvark sleeps"), ("docs/readme.md", "# Zebra"), ("data.xyz", "?"), ("tool.exe", "MZ"), ("bin/x.txt", "aardvark"));
        File.WriteAllBytes(root + "/docs/report.pdf", TestPdf.Build());
        using (var big = File.Create(root + "/big.log")) big.SetLength(16L * 1024 * 1024 + 1);
        var indexer = Indexer();
        var p = new Reports<SearchIndexer.Progress>();
        await indexer.IndexFolderAsync(root, p);
        Assert.Equal((6, 4, 2, 0, 0, ""), (p.Last.FilesScanned, p.Last.FilesIndexed, p.Last.FilesSkipped, p.Last.FilesUnchanged, p.Last.FilesFailed, p.Last.Current));
        Assert.Equal(new[] { "report.pdf" }, Find("quarterly"));
        Assert.Equal(new[] { "data.xyz" }, Find("data")); // no converter: found by name

        File.AppendAllText(root + "/notes.txt", " and dreams");
        await indexer.IndexFolderAsync(root, p);
        Assert.Equal((1, 3), (p.Last.FilesIndexed, p.Last.FilesUnchanged));
        Assert.Equal(new[] { "notes.txt" }, Find("aardvark dreams"));
        await indexer.RemoveAsync(root + "/notes.txt", default);
        Assert.Empty(Find("aardvark"));
    }

    [Fact]
    public async Task Watcher_follows_changes_under_the_persisted_roots()
    {
        var root = Tree(("sub/x", ""));
        _idx.AddWatchedRoot(root);
        _idx.AddWatchedRoot(root + "/offline");
        using var watcher = new IndexWatcherService(_idx, Indexer());
        watcher.StartFromPersistedRoots();
        Assert.Equal(new[] { false, true }, watcher.WatchedRoots().OrderBy(r => r.Path).Select(r => r.IsPaused));
        File.WriteAllText(root + "/sub/walrus.txt", "a walrus");
        await Until(() => Find("walrus").Count == 1);
        File.Move(root + "/sub/walrus.txt", root + "/sub/seal.txt");
        await Until(() => Find("walrus").SequenceEqual(new[] { "seal.txt" }));
        File.Delete(root + "/sub/seal.txt");
        await Until(() => Find("walrus").Count == 0);
    }

    [Fact]
    public async Task Watcher_keeps_a_file_saved_by_delete_then_rename()
    {
        var root = Tree(("sub/x", ""));
        _idx.AddWatchedRoot(root);
        using var watcher = new IndexWatcherService(_idx, Indexer());
        watcher.StartFromPersistedRoots();
        File.WriteAllText(root + "/sub/otter.txt", "an otter");
        await Until(() => Find("otter").Count == 1);
        File.WriteAllText(root + "/sub/otter.tmp", "an otter and a beaver"); // editor save: temp file, delete, rename onto the name
        File.Delete(root + "/sub/otter.txt");
        File.Move(root + "/sub/otter.tmp", root + "/sub/otter.txt");
        await Until(() => Find("beaver").SequenceEqual(new[] { "otter.txt" }));
    }

    [Fact]
    public async Task Watcher_follows_folders_renamed_moved_in_and_moved_out()
    {
        var root = Tree(("sub/x", ""));
        var outside = Tree(("zoo/penguin.txt", "a penguin"));
        _idx.AddWatchedRoot(root);
        using var watcher = new IndexWatcherService(_idx, Indexer());
        watcher.StartFromPersistedRoots();
        File.WriteAllText(root + "/sub/walrus.txt", "a walrus");
        await Until(() => Find("walrus").Count == 1);
        Directory.Move(root + "/sub", root + "/renamed");
        await Until(() => _idx.Query("walrus", null).Select(h => h.Path).SequenceEqual(new[] { root + "/renamed/walrus.txt" }));
        Directory.Move(outside + "/zoo", root + "/zoo");
        await Until(() => Find("penguin").Count == 1);
        Directory.Move(root + "/renamed", outside + "/recycled"); // out of the root, as the recycle bin does
        await Until(() => Find("walrus").Count == 0);
    }

    [Fact]
    public void Full_text_scores_follow_the_bm25_rank()
    {
        Put("/r/a/alpha.txt", "the quarterly report of sales in the north and the south");
        Put("/r/b/beta.md", "sales sales sales");
        foreach (var n in new[] { "c", "d", "e", "f", "g", "h" }) Put($"/r/{n}.txt", "weather notes"); // makes "sales" a rare word
        var scores = _idx.Query("sales", null).Select(h => SearchResult.FromHit(h).Score).ToList();
        Assert.True(scores[0] > scores[1] && scores[1] > 0, string.Join(",", scores));
    }

    [Fact]
    public async Task Hybrid_search_falls_back_to_keywords_and_merges_by_rank()
    {
        Put("/r/cats.txt", "cat list");
        var noModel = new HybridSearchService(_idx, new OnnxEmbeddingProvider(new() { ModelPath = "/none.onnx" }), new ZvecVectorStore(new() { BasePath = Tree() }));
        foreach (var hybrid in new[] { new HybridSearchService(_idx, null, null), noModel })
            Assert.Equal(new[] { "cats.txt" }, (await hybrid.SearchAsync("cat", 10, default)).Select(h => h.Name));

        SearchResult R(string name, string excerpt = "") => new() { Name = name, Path = "/x/" + name, Excerpt = excerpt };
        var merged = HybridSearchService.Merge("report", 10, new[] { R("a"), R("b") }, new[] { R("b"), R("report.txt"), R("a", "semantic") });
        Assert.Equal(new[] { "report.txt", "b", "a" }, merged.Select(r => r.Name)); // name boost, then both sources
        Assert.Equal("semantic", merged[2].Excerpt);
    }
}
