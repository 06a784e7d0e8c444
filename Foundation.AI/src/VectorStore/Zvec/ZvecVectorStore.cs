/*
 * Keeps vectors per collection in memory, backed by an append-only binary log file per collection.
 * Open loads a collection on first use by replaying its log and caches it. Upserts and deletes
 * change the cached dictionary and append a matching record, and searches scan every cached entry
 * by cosine distance. All three hold one lock around both the dictionary and the file, run
 * synchronously and return completed tasks. Metadata goes through Normalize both when stored and
 * when used as a filter, so values compare the same way before and after a reload.
 */
namespace Foundation.AI.VectorStore.Zvec;

public sealed class ZvecVectorStoreConfig
{
    /// <summary>Folder holding one <c>&lt;collection&gt;.zvec</c> file per collection.</summary>
    public string BasePath { get; set; } = string.Empty;
}

/// <summary>
/// File-backed vector store. Each collection is held in memory and persisted as an append-only
/// log (<c>&lt;collection&gt;.zvec</c>): every upsert and delete appends a record, and opening a
/// collection replays the log. Search is an exact scan by cosine distance.
/// </summary>
public sealed class ZvecVectorStore : IVectorStore
{
    private const byte OpUpsert = 1;
    private const byte OpDelete = 2;

    private readonly ZvecVectorStoreConfig _config;
    private readonly object _gate = new();
    /// <summary>
    /// Maps a collection name to its entries keyed by id. Open fills it lazily and nothing removes
    /// entries, so each log is read at most once per instance.
    /// </summary>
    private readonly Dictionary<string, Dictionary<string, Entry>> _collections = new(StringComparer.Ordinal);

    private sealed record Entry(float[] Vector, Dictionary<string, object?> Metadata);

    public ZvecVectorStore(ZvecVectorStoreConfig config)
    {
        _config = config;
        Directory.CreateDirectory(config.BasePath);
    }

    public Task UpsertAsync(string collection, string id, float[] vector, IReadOnlyDictionary<string, object?> metadata, CancellationToken ct = default)
    {
        // After normalizing, only null, string, long, double and bool remain, which are the five
        // kinds WriteValue and ReadValue encode.
        var meta = metadata.ToDictionary(kv => kv.Key, kv => Normalize(kv.Value));
        lock (_gate)
        {
            // Cloning keeps later changes to the caller's array out of the stored vector.
            Open(collection)[id] = new Entry((float[])vector.Clone(), meta);
            Append(collection, w =>
            {
                w.Write(OpUpsert);
                w.Write(id);
                w.Write(vector.Length);
                foreach (var f in vector) w.Write(f);
                w.Write(meta.Count);
                foreach (var (key, value) in meta)
                {
                    w.Write(key);
                    WriteValue(w, value);
                }
            });
        }
        return Task.CompletedTask;
    }

    public Task<int> DeleteAsync(string collection, IReadOnlyDictionary<string, object?> filter, CancellationToken ct = default)
    {
        lock (_gate)
        {
            var entries = Open(collection);
            // Ids are copied to a list before removal. An empty filter matches every entry and
            // clears the collection, appending one delete record per id.
            var ids = entries.Where(kv => Matches(kv.Value.Metadata, filter)).Select(kv => kv.Key).ToList();
            foreach (var id in ids)
            {
                entries.Remove(id);
                Append(collection, w => { w.Write(OpDelete); w.Write(id); });
            }
            return Task.FromResult(ids.Count);
        }
    }

    public Task<IReadOnlyList<VectorSearchResult>> SearchAsync(string collection, float[] vector, int topK,
        IReadOnlyDictionary<string, object?>? filter, CancellationToken ct = default)
    {
        lock (_gate)
        {
            // Each result gets its own copy of the metadata, so callers cannot change stored
            // entries. A topK of 0 or less gives no hits.
            IReadOnlyList<VectorSearchResult> hits = Open(collection)
                .Where(kv => filter is null || Matches(kv.Value.Metadata, filter))
                .Select(kv => new VectorSearchResult
                {
                    Id = kv.Key,
                    Score = CosineDistance(vector, kv.Value.Vector),
                    Metadata = new Dictionary<string, object?>(kv.Value.Metadata),
                })
                .OrderBy(r => r.Score)
                .Take(topK)
                .ToList();
            return Task.FromResult(hits);
        }
    }

    private static float CosineDistance(float[] a, float[] b)
    {
        // Thrown on the first entry of another size, which ends the whole search.
        if (a.Length != b.Length) throw new ArgumentException($"Vector has {a.Length} dimensions, the store holds {b.Length}.");
        double dot = 0, na = 0, nb = 0;
        for (var i = 0; i < a.Length; i++)
        {
            dot += a[i] * b[i];
            na += a[i] * a[i];
            nb += b[i] * b[i];
        }
        // A zero vector has no direction: it is as far as an orthogonal one.
        if (na == 0 || nb == 0) return 1f;
        // Examples: (1,0) against (2,0) gives 0, against (0,1) gives 1, and against (-1,0) gives
        // 2.
        return (float)(1 - dot / (Math.Sqrt(na) * Math.Sqrt(nb)));
    }

    /// <summary>
    /// Example: a stored chunk of int 3, kept as long 3, matches a filter value of int 3 because
    /// the filter value is normalized too.
    /// </summary>
    private static bool Matches(Dictionary<string, object?> metadata, IReadOnlyDictionary<string, object?> filter)
        => filter.All(f => metadata.TryGetValue(f.Key, out var v) && Equals(v, Normalize(f.Value)));

    /// <summary>Integers are kept as long and other non-primitive values as their text, as the log stores them.</summary>
    private static object? Normalize(object? value) => value switch
    {
        null or string or long or double or bool => value,
        int or short or byte or uint => Convert.ToInt64(value),
        float f => (double)f,
        _ => value.ToString(),
    };

    /// <summary>
    /// The collection name becomes the file name: "docs" gives "docs.zvec" under BasePath.
    /// </summary>
    private string FilePath(string collection) => Path.Combine(_config.BasePath, collection + ".zvec");

    private Dictionary<string, Entry> Open(string collection)
    {
        if (_collections.TryGetValue(collection, out var entries)) return entries;
        entries = new Dictionary<string, Entry>(StringComparer.Ordinal);
        var path = FilePath(collection);
        if (File.Exists(path))
        {
            // Each record holds an op byte and an id string. An upsert record then holds an int
            // dimension, that many floats, an int pair count, and each key with a tagged value. A
            // later upsert of an id replaces the earlier one, and a delete removes it.
            using var r = new BinaryReader(File.OpenRead(path));
            while (r.BaseStream.Position < r.BaseStream.Length)
            {
                var op = r.ReadByte();
                var id = r.ReadString();
                if (op == OpDelete)
                {
                    entries.Remove(id);
                    continue;
                }
                var vector = new float[r.ReadInt32()];
                for (var i = 0; i < vector.Length; i++) vector[i] = r.ReadSingle();
                var count = r.ReadInt32();
                var meta = new Dictionary<string, object?>(count);
                for (var i = 0; i < count; i++) meta[r.ReadString()] = ReadValue(r);
                entries[id] = new Entry(vector, meta);
            }
        }
        _collections[collection] = entries;
        return entries;
    }

    private void Append(string collection, Action<BinaryWriter> write)
    {
        // FileMode.Append creates the file when it is missing; each record opens and closes the
        // file once.
        using var w = new BinaryWriter(new FileStream(FilePath(collection), FileMode.Append, FileAccess.Write));
        write(w);
    }

    private static void WriteValue(BinaryWriter w, object? value)
    {
        switch (value)
        {
            case null: w.Write((byte)0); break;
            case string s: w.Write((byte)1); w.Write(s); break;
            case long l: w.Write((byte)2); w.Write(l); break;
            case double d: w.Write((byte)3); w.Write(d); break;
            case bool b: w.Write((byte)4); w.Write(b); break;
        }
    }

    /// <summary>
    /// Tags match WriteValue: 1 string, 2 long, 3 double, 4 bool. Tag 0, or any other tag, gives
    /// null without reading further.
    /// </summary>
    private static object? ReadValue(BinaryReader r) => r.ReadByte() switch
    {
        1 => r.ReadString(),
        2 => r.ReadInt64(),
        3 => r.ReadDouble(),
        4 => r.ReadBoolean(),
        _ => null,
    };
}
