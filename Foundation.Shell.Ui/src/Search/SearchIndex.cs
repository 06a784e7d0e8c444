using Microsoft.Data.Sqlite;

namespace Foundation.Shell.Ui.Search;

/// <summary>
/// Owns the lifecycle of the Search SQLite database + the small <c>watched_roots</c> table
/// that survives across sessions even if files inside those roots move/delete.
///
/// Content of indexed files is supplied by the caller — the index doesn't do any extraction
/// itself, so callers can route PDFs through a text extractor and plain files through
/// <c>File.ReadAllTextAsync</c> as appropriate.
/// </summary>
public sealed class SearchIndex : IDisposable
{
    private const int SchemaVersion = 2;

    private readonly SqliteConnection _db;

    public SearchIndex(string dbPath)
    {
        var dir = Path.GetDirectoryName(dbPath);
        if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
        // Pooling is off so that Dispose really closes the file handle instead of returning it to
        // a pool.
        _db = new SqliteConnection($"Data Source={dbPath};Cache=Shared;Pooling=False");
        _db.Open();
        EnsureSchema();

        // Best-effort probe — capabilities vary by SQLite build; on apps without FTS5 the user
        // just won't get any hits and we degrade gracefully in the UI.
        using var probe = _db.CreateCommand();
        probe.CommandText = "SELECT fts5(?)";
        try { probe.ExecuteScalar(); }
        catch { /* ignored — scope such as a stripped-down build */ }
    }

    public static string DefaultDbPath() => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
        "Foundation.Shell",
        "search-index.db");

    private void EnsureSchema()
    {
        // A schema version mismatch drops the FTS table so it is rebuilt from scratch.
        long current;
        using (var probe = _db.CreateCommand())
        {
            probe.CommandText = "PRAGMA user_version";
            current = Convert.ToInt64(probe.ExecuteScalar());
        }
        // Any mismatch, including the 0 of a fresh database, drops and recreates docs.
        // watched_roots is never dropped, so watched folders persist while documents must be
        // re-indexed.
        if (current != SchemaVersion)
        {
            using var rebuild = _db.CreateCommand();
            rebuild.CommandText = $@"
DROP TABLE IF EXISTS docs;
PRAGMA user_version = {SchemaVersion};";
            rebuild.ExecuteNonQuery();
        }

        using var cmd = _db.CreateCommand();
        cmd.CommandText = @"
CREATE VIRTUAL TABLE IF NOT EXISTS docs USING fts5(
    path UNINDEXED,
    name,
    folder UNINDEXED,
    content,
    size_bytes UNINDEXED,
    modified_utc UNINDEXED,
    ext UNINDEXED,
    embedded UNINDEXED,
    tokenize='unicode61 remove_diacritics 2'
);
CREATE TABLE IF NOT EXISTS watched_roots(
    path TEXT PRIMARY KEY,
    last_scanned_utc INTEGER NOT NULL DEFAULT 0
);";
        cmd.ExecuteNonQuery();
    }

    // --- Watched roots ---------------------------------------------------
    public void AddWatchedRoot(string path)
    {
        if (string.IsNullOrEmpty(path)) return;
        using var cmd = _db.CreateCommand();
        cmd.CommandText = @"
INSERT INTO watched_roots(path, last_scanned_utc) VALUES($p, $t)
ON CONFLICT(path) DO UPDATE SET last_scanned_utc = excluded.last_scanned_utc;";
        cmd.Parameters.AddWithValue("$p", path);
        cmd.Parameters.AddWithValue("$t", DateTime.UtcNow.Ticks);
        cmd.ExecuteNonQuery();
    }

    public void RemoveWatchedRoot(string path)
    {
        using var cmd = _db.CreateCommand();
        cmd.CommandText = "DELETE FROM watched_roots WHERE path = $p";
        // A null path becomes an empty string and deletes nothing, unless a row with an empty path
        // exists. AddWatchedRoot never stores one.
        cmd.Parameters.AddWithValue("$p", path ?? string.Empty);
        cmd.ExecuteNonQuery();
    }

    public IReadOnlyList<string> GetWatchedRoots()
    {
        var list = new List<string>();
        using var cmd = _db.CreateCommand();
        // Ordered by path for stable UI rendering across reloads.
        cmd.CommandText = "SELECT path FROM watched_roots ORDER BY path";
        using var reader = cmd.ExecuteReader();
        while (reader.Read()) list.Add(reader.GetString(0));
        return list;
    }

    public void ClearWatchedRoots()
    {
        using var cmd = _db.CreateCommand();
        cmd.CommandText = "DELETE FROM watched_roots";
        cmd.ExecuteNonQuery();
    }

    // --- Document upsert + maintenance ----------------------------------

    public void Delete(string path)
    {
        if (string.IsNullOrEmpty(path)) return;
        using var cmd = _db.CreateCommand();
        cmd.CommandText = "DELETE FROM docs WHERE path = $p";
        cmd.Parameters.AddWithValue("$p", path);
        cmd.ExecuteNonQuery();
    }

    /// <summary>Plain upsert of a row. Callers decide whether to persist content + metadata.</summary>
    public void Upsert(IndexEntry entry)
    {
        // FTS5 tables have no unique key on path, so the old row is deleted first to keep a single
        // row per path; without this, re-indexing a file would add duplicate hits.
        using var del = _db.CreateCommand();
        del.CommandText = "DELETE FROM docs WHERE path = $p";
        del.Parameters.AddWithValue("$p", entry.Path);
        del.ExecuteNonQuery();

        using var add = _db.CreateCommand();
        add.CommandText = @"
INSERT INTO docs(path, name, folder, content, size_bytes, modified_utc, ext, embedded)
VALUES($path, $name, $folder, $content, $size, $modified, $ext, $embedded);";
        add.Parameters.AddWithValue("$path", entry.Path);
        add.Parameters.AddWithValue("$name", entry.Name ?? string.Empty);
        add.Parameters.AddWithValue("$folder", entry.Folder ?? string.Empty);
        add.Parameters.AddWithValue("$content", entry.Content ?? string.Empty);
        add.Parameters.AddWithValue("$size", entry.SizeBytes);
        // Stored as ticks so range filters compare plain integers; Query turns them back into a
        // UTC DateTime.
        add.Parameters.AddWithValue("$modified", entry.ModifiedUtc.Ticks);
        add.Parameters.AddWithValue("$ext", entry.Extension ?? string.Empty);
        add.Parameters.AddWithValue("$embedded", entry.Embedded ? 1 : 0);
        add.ExecuteNonQuery();
    }

    public DocMeta? TryGetMeta(string path)
    {
        if (string.IsNullOrEmpty(path)) return null;
        using var cmd = _db.CreateCommand();
        cmd.CommandText = "SELECT size_bytes, modified_utc, embedded FROM docs WHERE path = $p LIMIT 1";
        cmd.Parameters.AddWithValue("$p", path);
        using var reader = cmd.ExecuteReader();
        if (!reader.Read()) return null;
        return new DocMeta
        {
            SizeBytes = Convert.ToInt64(reader.GetValue(0)),
            ModifiedUtcTicks = Convert.ToInt64(reader.GetValue(1)),
            Embedded = !reader.IsDBNull(2) && Convert.ToInt64(reader.GetValue(2)) != 0,
        };
    }

    public void DeleteUnder(string folderPrefix)
    {
        using var cmd = _db.CreateCommand();
        cmd.CommandText = "DELETE FROM docs WHERE path LIKE $p";
        // Trailing wildcard — FTS5's LIKE-over-UNINDEXED-column treats this as a starts-with match.
        cmd.Parameters.AddWithValue("$p", folderPrefix.TrimEnd('\\', '/') + Path.DirectorySeparatorChar + "%");
        cmd.ExecuteNonQuery();
    }

    public int CountUnder(string folderPrefix)
    {
        using var cmd = _db.CreateCommand();
        cmd.CommandText = "SELECT COUNT(*) FROM docs WHERE path LIKE $p";
        // A null prefix becomes "%", which counts every row. DeleteUnder has no such guard and
        // throws on null.
        cmd.Parameters.AddWithValue("$p", (folderPrefix ?? string.Empty).TrimEnd('\\', '/') + "%");
        var v = cmd.ExecuteScalar();
        // COUNT(*) always returns a row, so the null check only guards against an unexpected
        // result.
        return v == null ? 0 : Convert.ToInt32(v);
    }

    public int Count()
    {
        using var cmd = _db.CreateCommand();
        cmd.CommandText = "SELECT COUNT(*) FROM docs";
        var v = cmd.ExecuteScalar();
        return v == null ? 0 : Convert.ToInt32(v);
    }

    // --- Query ---------------------------------------------------------

    /// <param name="query">Raw search text; sanitised into a MATCH string by <see cref="FtsQuery.Sanitize"/>.</param>
    /// <param name="roots">
    /// When non-empty, results are restricted to documents whose <c>path</c> begins with one of
    /// the provided prefixes.
    /// </param>
    /// <param name="limit">Max rows returned, bounded by bm25 ranking.</param>
    /// <param name="filter">Optional search-bar filter — kind (extension bucket), modified-since,
    /// file-size window. All compile to plain column predicates; null = no filter.</param>
    public IEnumerable<HitRow> Query(string query, IReadOnlyList<string>? roots, int limit = 200, SearchFilter? filter = null)
    {
        var sanitized = FtsQuery.Sanitize(query);
        // A query that sanitises to nothing yields no rows instead of sending an empty MATCH,
        // which FTS5 would reject.
        if (string.IsNullOrEmpty(sanitized)) yield break;

        using var cmd = _db.CreateCommand();
        var where = "";
        if (roots != null && roots.Count > 0)
        {
            var clauses = new List<string>();
            for (int i = 0; i < roots.Count; i++)
            {
                var p = $"$root{i}";
                // Each root gets its own numbered parameter, so any number of roots can be OR-ed
                // together without splicing path text into the SQL.
                cmd.Parameters.AddWithValue(p, roots[i].TrimEnd('\\', '/') + Path.DirectorySeparatorChar + "%");
                clauses.Add("path LIKE " + p);
            }
            where = " AND (" + string.Join(" OR ", clauses) + ")";
        }

        // Build the filter clause from the caller's SearchFilter — every predicate compiles to
        // plain columns (modified_utc, size_bytes) or a path-extension bucket, none of
        // which require touching the FTS index. Unknown / null filter = no-op tail.
        var filterWhere = "";
        // A passthrough filter adds no predicates, so the query behaves as if no filter were
        // given.
        if (filter is not null && !filter.IsPassthrough)
        {
            var sb = new System.Text.StringBuilder();
            if (filter.Kind is not SearchKind.All)
            {
                // Other is the complement of every known bucket, so it reuses the union list with
                // NOT IN instead of a list of its own.
                var exts  = filter.Kind == SearchKind.Other
                    ? SearchFilter.AllKnownExtensions
                    : SearchFilter.KindExtensions[filter.Kind];
                var verb   = filter.Kind == SearchKind.Other ? "NOT IN" : "IN";
                var quoted = new List<string>(exts.Count);
                // Extensions are spliced in as SQL literals rather than bound, so this relies on
                // the extension lists being fixed values with no quote characters in them.
                foreach (var e in exts) quoted.Add("'" + e.ToLowerInvariant() + "'");
                // Both sides are lowercased, so ".PDF" stored by a caller still matches a ".pdf"
                // bucket entry.
                sb.Append($" AND lower(ext) {verb} ({string.Join(",", quoted)})");
            }
            if (filter.MinModifiedTicks is long minMod)
            {
                sb.Append(" AND modified_utc >= $minMod");
                cmd.Parameters.AddWithValue("$minMod", minMod);
            }
            if (filter.MinSizeBytes is long minSize)
            {
                sb.Append(" AND size_bytes >= $minSize");
                cmd.Parameters.AddWithValue("$minSize", minSize);
            }
            if (filter.MaxSizeBytes is long maxSize)
            {
                // The upper size bound is exclusive and the lower one inclusive, so adjacent size
                // windows such as [0, 1024) and [1024, 4096) never count a file twice.
                sb.Append(" AND size_bytes < $maxSize");
                cmd.Parameters.AddWithValue("$maxSize", maxSize);
            }
            filterWhere = sb.ToString();
        }

        // FTS5 auxiliary functions bm25() and snippet() don't accept user-bound parameters, so
        // bake them in as literals. bm25 takes optional (k1,b) overrides but the default is fine
        // for our corpus. snippet(table, col_index, marker_open, marker_close, ellipsis, tokens)
        // — col_index 3 == content. char(1) / char(2) are sanctioned invisible markers.
        cmd.CommandText = @"
SELECT path, name, folder, size_bytes, modified_utc, ext,
       snippet(docs, 3, char(1), char(2), '…', 24) AS excerpt,
       bm25(docs) AS score
FROM docs
WHERE docs MATCH $q" + where + filterWhere + @"
ORDER BY score
LIMIT $limit;";
        cmd.Parameters.AddWithValue("$q", sanitized);
        cmd.Parameters.AddWithValue("$limit", limit);

        using var reader = cmd.ExecuteReader();
        while (reader.Read())
        {
            yield return new HitRow
            {
                Path = reader.GetString(0),
                Name = reader.GetString(1),
                Folder = reader.GetString(2),
                SizeBytes = reader.GetInt64(3),
                ModifiedUtc = new DateTime(reader.GetInt64(4), DateTimeKind.Utc),
                Extension = reader.GetString(5),
                Excerpt = reader.IsDBNull(6) ? string.Empty : reader.GetString(6),
                Bm25 = reader.GetDouble(7),
            };
        }
    }

    public void Dispose() => _db.Dispose();

    public sealed class HitRow
    {
        public string Path { get; init; }
        public string Name { get; init; }
        public string Folder { get; init; }
        public long SizeBytes { get; init; }
        public DateTime ModifiedUtc { get; init; }
        public string Extension { get; init; }
        public string Excerpt { get; init; }
        public double Bm25 { get; init; }
    }

    public sealed class DocMeta
    {
        public long SizeBytes { get; init; }
        public long ModifiedUtcTicks { get; init; }
        public bool Embedded { get; init; }
    }

    public sealed class IndexEntry
    {
        public string Path { get; init; }
        public string Name { get; init; }
        public string Folder { get; init; }
        public string Content { get; init; }
        public long SizeBytes { get; init; }
        public DateTime ModifiedUtc { get; init; }
        public string Extension { get; init; }
        public bool Embedded { get; init; }
    }
}
