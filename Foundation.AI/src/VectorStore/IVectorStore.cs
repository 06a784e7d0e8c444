namespace Foundation.AI.VectorStore;

/// <summary>
/// Collections of vectors with metadata. Scores are cosine distances (0 = same direction,
/// lower is closer); search results come in ascending distance.
/// </summary>
public interface IVectorStore
{
    /// <summary>Adds the vector under <paramref name="id"/>, replacing any vector with that id.</summary>
    Task UpsertAsync(string collection, string id, float[] vector, IReadOnlyDictionary<string, object?> metadata, CancellationToken ct = default);

    /// <summary>Removes every vector whose metadata holds all the key/value pairs of <paramref name="filter"/>.</summary>
    Task<int> DeleteAsync(string collection, IReadOnlyDictionary<string, object?> filter, CancellationToken ct = default);

    /// <summary>
    /// The <paramref name="topK"/> vectors nearest to <paramref name="vector"/>, optionally only
    /// those whose metadata matches <paramref name="filter"/>; an unknown collection gives none.
    /// </summary>
    Task<IReadOnlyList<VectorSearchResult>> SearchAsync(string collection, float[] vector, int topK,
        IReadOnlyDictionary<string, object?>? filter, CancellationToken ct = default);
}

/// <summary>One search hit: its id, cosine distance and metadata.</summary>
public sealed class VectorSearchResult
{
    public required string Id { get; init; }
    public float Score { get; init; }
    public IReadOnlyDictionary<string, object?>? Metadata { get; init; }
}
