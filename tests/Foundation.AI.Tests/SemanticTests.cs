/*
 * Exercises the file-backed vector store, the ONNX embedding registration and the RAG service.
 * Store tests write small vectors into a named collection and then search through a fresh store
 * over the same base path, so results must have been persisted. A missing model file must leave
 * embedding unavailable and indexing refused. A letter-count embedder makes chunk ranking
 * predictable.
 */
using Foundation.AI.Embed;
using Foundation.AI.Rag;
using Foundation.AI.VectorStore;
using Foundation.AI.VectorStore.Zvec;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Foundation.AI.Tests;

public sealed class SemanticTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("zvec-").FullName;

    public void Dispose() => Directory.Delete(_dir, true);

    /// <summary>
    /// Every store opened in one test shares that test's directory, so a second instance sees what
    /// the first wrote.
    /// </summary>
    private ZvecVectorStore NewStore() => new(new ZvecVectorStoreConfig { BasePath = _dir });

    private static Dictionary<string, object?> Meta(string path) => new() { ["path"] = path, ["size_bytes"] = 42 };

    [Fact]
    public async Task Store_returns_nearest_vectors_first_and_keeps_them_across_reopen()
    {
        var store = NewStore();
        await store.UpsertAsync("c", "east", new[] { 1f, 0f, 0f }, Meta("/e"));
        await store.UpsertAsync("c", "north", new[] { 0f, 1f, 0f }, Meta("/n"));
        await store.UpsertAsync("c", "up", new[] { 0f, 0f, 1f }, Meta("/u"));
        // Upserting "north" again replaces its vector and metadata rather than adding a row, as
        // the "/n2" path read back below shows.
        await store.UpsertAsync("c", "north", new[] { 0f, 2f, 0.1f }, Meta("/n2"));

        var hits = await NewStore().SearchAsync("c", new[] { 0.1f, 1f, 0f }, 2, null);

        Assert.Equal(new[] { "north", "east" }, hits.Select(h => h.Id));
        // Lower scores are closer. Query (0.1,1,0) against the replaced north (0,2,0.1) gives a
        // dot product of 2 and norms of about 1.005 and 2.002. That is a cosine near 0.994, so a
        // distance of about 0.006 fits the range asserted next.
        Assert.True(hits[0].Score < hits[1].Score);
        Assert.InRange(hits[0].Score, 0f, 0.05f);
        var meta = Assert.IsType<Dictionary<string, object?>>(hits[0].Metadata);
        Assert.Equal("/n2", meta["path"]);
        // The int 42 stored by Meta comes back as a long.
        Assert.Equal(42L, meta["size_bytes"]);
        // A collection never written to yields an empty list, not an error.
        Assert.Empty(await store.SearchAsync("other", new[] { 1f, 0f, 0f }, 5, null));
    }

    [Fact]
    public async Task Store_filters_and_deletes_by_metadata()
    {
        var store = NewStore();
        await store.UpsertAsync("c", "a", new[] { 1f, 0f }, Meta("/a"));
        await store.UpsertAsync("c", "b", new[] { 1f, 0.1f }, Meta("/b"));

        var filtered = await store.SearchAsync("c", new[] { 1f, 0f }, 5, new Dictionary<string, object?> { ["path"] = "/b" });
        Assert.Equal("b", Assert.Single(filtered).Id);

        // DeleteAsync returns how many entries matched the metadata filter and were removed.
        Assert.Equal(1, await store.DeleteAsync("c", new Dictionary<string, object?> { ["path"] = "/a" }));
        Assert.Equal("b", Assert.Single(await NewStore().SearchAsync("c", new[] { 1f, 0f }, 5, null)).Id);
    }

    [Fact]
    public async Task Without_a_model_embedding_reports_unavailable_and_rag_refuses()
    {
        // The model path names a file that is never created, so the provider has no model to load.
        var services = new ServiceCollection()
            .AddOnnxEmbedding(c => c.ModelPath = Path.Combine(_dir, "missing.onnx"))
            .AddSingleton<IVectorStore>(NewStore())
            .AddRag()
            .BuildServiceProvider();

        Assert.Null(await services.GetRequiredService<IEmbeddingProvider>().EmbedAsync("hello"));
        var rag = services.GetRequiredService<IRagService>();
        await Assert.ThrowsAsync<InvalidOperationException>(() =>
            rag.IndexDocumentAsync("c", "/doc.txt", "some text", new Dictionary<string, object>()));
    }

    /// <summary>Embeds by letter counts, so texts sharing letters land close together.</summary>
    private sealed class LetterEmbedder : IEmbeddingProvider
    {
        /// <summary>
        /// Counts each ASCII letter after lower-casing and drops every other character, so "zebra"
        /// puts 1 in each of the a, b, e, r and z slots.
        /// </summary>
        public Task<float[]?> EmbedAsync(string text, CancellationToken ct = default)
        {
            var v = new float[26];
            foreach (var ch in text.ToLowerInvariant()) if (ch is >= 'a' and <= 'z') v[ch - 'a']++;
            return Task.FromResult<float[]?>(v);
        }
    }

    [Fact]
    public async Task Rag_indexes_document_chunks_with_headers_and_removes_them()
    {
        var store = NewStore();
        var rag = new RagService(new LetterEmbedder(), store);
        var long1 = string.Join(" ", Enumerable.Repeat("zebra", 150));   // 899 chars
        var long2 = string.Join(" ", Enumerable.Repeat("apple", 150));
        // Two 899-character paragraphs come back below as two chunks, each carrying its text, a
        // doc_id equal to the path and the caller's metadata.
        await rag.IndexDocumentAsync("c", "/doc.md", long1 + "\n\n" + long2,
            new Dictionary<string, object> { ["path"] = "/doc.md", ["name"] = "doc.md" });

        // The "zebra" query is exactly parallel to the zebra chunk (cosine 1). It sits at cosine
        // 2/√35, about 0.34, to the apple chunk, so the zebra chunk ranks first.
        var hits = await store.SearchAsync("c", (await new LetterEmbedder().EmbedAsync("zebra"))!, 5, null);
        Assert.Equal(2, hits.Count);
        Assert.Equal(long1, hits[0].Metadata!["text"]);
        Assert.Equal("/doc.md", hits[0].Metadata!["doc_id"]);
        Assert.Equal("doc.md", hits[1].Metadata!["name"]);

        await rag.RemoveDocumentAsync("c", "/doc.md");
        // An empty unfiltered search shows removal deleted both chunks of /doc.md.
        Assert.Empty(await store.SearchAsync("c", new float[26], 5, null));
    }
}
