using System.Text;
using Foundation.AI.Embed;
using Foundation.AI.VectorStore;
using Microsoft.Extensions.DependencyInjection;

namespace Foundation.AI.Rag;

/// <summary>Keeps documents in a vector collection as embedded chunks, for retrieval by meaning.</summary>
public interface IRagService
{
    /// <summary>
    /// Splits <paramref name="content"/> into chunks, embeds each and stores it with the
    /// <paramref name="headers"/> plus <c>doc_id</c>, <c>chunk</c> and <c>text</c>.
    /// </summary>
    Task IndexDocumentAsync(string collection, string documentId, string content,
        IReadOnlyDictionary<string, object> headers, CancellationToken ct = default);

    /// <summary>Removes every chunk of the document.</summary>
    Task RemoveDocumentAsync(string collection, string documentId, CancellationToken ct = default);
}

public sealed class RagService : IRagService
{
    /// <summary>Chunks are built from whole paragraphs up to this many characters; a longer paragraph is cut.</summary>
    private const int ChunkChars = 1000;

    private readonly IEmbeddingProvider _embedder;
    private readonly IVectorStore _store;

    public RagService(IEmbeddingProvider embedder, IVectorStore store)
    {
        _embedder = embedder;
        _store = store;
    }

    public async Task IndexDocumentAsync(string collection, string documentId, string content,
        IReadOnlyDictionary<string, object> headers, CancellationToken ct = default)
    {
        var chunks = Chunk(content);
        for (var i = 0; i < chunks.Count; i++)
        {
            ct.ThrowIfCancellationRequested();
            var vector = await _embedder.EmbedAsync(chunks[i], ct).ConfigureAwait(false)
                         ?? throw new InvalidOperationException("The embedding model is not available.");
            var meta = headers.ToDictionary(kv => kv.Key, kv => (object?)kv.Value);
            meta["doc_id"] = documentId;
            meta["chunk"] = i;
            meta["text"] = chunks[i];
            await _store.UpsertAsync(collection, documentId + "#" + i, vector, meta, ct).ConfigureAwait(false);
        }
    }

    public Task RemoveDocumentAsync(string collection, string documentId, CancellationToken ct = default)
        => _store.DeleteAsync(collection, new Dictionary<string, object?> { ["doc_id"] = documentId }, ct);

    private static List<string> Chunk(string content)
    {
        var chunks = new List<string>();
        var current = new StringBuilder();
        foreach (var raw in content.Replace("\r\n", "\n").Split("\n\n"))
        {
            var paragraph = raw.Trim();
            while (paragraph.Length > 0)
            {
                if (current.Length > 0 && current.Length + 2 + paragraph.Length > ChunkChars)
                {
                    chunks.Add(current.ToString());
                    current.Clear();
                }
                var take = Math.Min(paragraph.Length, ChunkChars);
                if (current.Length > 0) current.Append("\n\n");
                current.Append(paragraph, 0, take);
                paragraph = paragraph[take..].TrimStart();
            }
        }
        if (current.Length > 0) chunks.Add(current.ToString());
        return chunks;
    }
}

public static class RagServiceExtensions
{
    /// <summary>Registers <see cref="IRagService"/> over the registered embedding provider and vector store.</summary>
    public static IServiceCollection AddRag(this IServiceCollection services)
    {
        services.AddSingleton<IRagService, RagService>();
        return services;
    }
}
