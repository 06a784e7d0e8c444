/*
 * Runs a full-text query and a semantic vector query in parallel, then fuses the two ranked lists
 * with reciprocal rank fusion plus a small file-name boost. Each half fetches at most max(50,
 * topN) hits and catches its own exceptions, so a failure in one still leaves the other's results.
 * With the parameterless constructor, dependencies resolve from App's shared index and service
 * provider at call time. Merge and NameBoost are static and need no backend.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Foundation.AI.Embed;
using Foundation.AI.VectorStore;
using Microsoft.Extensions.DependencyInjection;

namespace Foundation.Shell.Ui.Search;

/// <summary>
/// Combines FTS5 and semantic hits via Reciprocal Rank Fusion. Semantic hits are restricted to the
/// requested roots and filter after the vector search.
/// </summary>
public sealed class HybridSearchService
{
    /// <summary>
    /// Rank damping constant: rank 0 adds 1/61 ≈ 0.0164 and rank 9 adds 1/70 ≈ 0.0143, so lower
    /// ranks still count nearly as much.
    /// </summary>
    private const double K = 60.0;
    private const int PerSourceCap = 50;
    /// <summary>
    /// Semantic Score is compared as a distance; the semantic loop stops at the first hit above
    /// this, and later hits are not examined.
    /// </summary>
    public const double MaxSemanticDistance = 0.75;

    private readonly SearchIndex? _index;
    private readonly IEmbeddingProvider? _embedder;
    private readonly IVectorStore? _store;
    /// <summary>
    /// True only for the injection constructor; then null fields stay null instead of falling back
    /// to App, which switches that half off.
    /// </summary>
    private readonly bool _injected;

    public HybridSearchService() { }

    /// <summary>Injection constructor (tests); production falls back to the shared singletons.</summary>
    public HybridSearchService(SearchIndex? index, IEmbeddingProvider? embedder, IVectorStore? store)
    {
        _index = index;
        _embedder = embedder;
        _store = store;
        _injected = true;
    }

    public Task<IReadOnlyList<SearchResult>> SearchAsync(string query, int topN, CancellationToken ct)
        => SearchAsync(query, topN, roots: null, filter: null, ct);

    public Task<IReadOnlyList<SearchResult>> SearchAsync(string query, int topN,
        IReadOnlyList<string>? roots, CancellationToken ct)
        => SearchAsync(query, topN, roots, filter: null, ct);

    public async Task<IReadOnlyList<SearchResult>> SearchAsync(string query, int topN,
        IReadOnlyList<string>? roots, SearchFilter? filter, CancellationToken ct)
    {
        if (string.IsNullOrWhiteSpace(query))
            return Array.Empty<SearchResult>();

        // A passthrough filter becomes null, so both halves treat it as no filter.
        if (filter is not null && filter.IsPassthrough)
            filter = null;

        var idx = _injected ? _index : App.SharedSearchIndex;
        // E.g. topN 10 fetches 50 per source; topN 200 fetches 200, so either source alone can
        // fill the result.
        int perSource = Math.Max(PerSourceCap, topN);

        // RunFts is synchronous, so it goes to the thread pool to overlap with the semantic await;
        // without an index the FTS half is an empty list.
        var ftsTask = idx is not null
            ? Task.Run(() => RunFts(idx, query, roots, filter, perSource, ct), ct)
            : Task.FromResult<IReadOnlyList<SearchResult>>(Array.Empty<SearchResult>());

        var semTask = RunSemanticAsync(query, roots, filter, perSource, ct);

        await Task.WhenAll(ftsTask, semTask).ConfigureAwait(false);
        // Cancellation observed after both finish discards everything rather than returning
        // partial results.
        if (ct.IsCancellationRequested) return Array.Empty<SearchResult>();

        var ftsHits = await ftsTask;
        var semHits = await semTask;

        return Merge(query, topN, ftsHits, semHits);
    }

    /// <summary>Pure union + score. Exposed for testing.</summary>
    public static IReadOnlyList<SearchResult> Merge(string query, int topN,
        params IReadOnlyList<SearchResult>[] rankedSources)
    {
        // Scores sum per path across sources, case-insensitively; e.g. FTS rank 0 plus semantic
        // rank 2 gives 1/61 + 1/63 ≈ 0.0323, beating a lone rank-0 hit at 0.0164.
        var scores = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);
        var byPath = new Dictionary<string, SearchResult>(StringComparer.OrdinalIgnoreCase);
        // Holds the first result per path with a non-empty excerpt, so a record lacking one can
        // borrow text from a later source.
        var excerptByPath = new Dictionary<string, SearchResult>(StringComparer.OrdinalIgnoreCase);

        foreach (var source in rankedSources)
        {
            if (source is null) continue;
            for (int rank = 0; rank < source.Count; rank++)
            {
                var r = source[rank];
                if (string.IsNullOrEmpty(r.Path)) continue;

                double add = 1.0 / (K + rank + 1);
                scores.TryGetValue(r.Path, out var prev);
                scores[r.Path] = prev + add;

                // The first source that names a path supplies its record; from SearchAsync that is
                // the FTS hit when both found it.
                if (!byPath.ContainsKey(r.Path)) byPath[r.Path] = r;
                if (!string.IsNullOrEmpty(r.Excerpt) && !excerptByPath.ContainsKey(r.Path))
                    excerptByPath[r.Path] = r;
            }
        }

        // The boost is added once per path, not once per source. An exact-name boost of 0.05
        // outweighs a rank-0 contribution of about 0.0164.
        foreach (var path in byPath.Keys.ToList())
        {
            double nameBoost = NameBoost(byPath[path].Name, query);
            if (nameBoost > 0) scores[path] += nameBoost;
        }

        return scores
            .OrderByDescending(kv => kv.Value)
            .Take(topN)
            .Select(kv =>
            {
                var r = byPath[kv.Key];
                if (string.IsNullOrEmpty(r.Excerpt) && excerptByPath.TryGetValue(kv.Key, out var ex))
                    r = r.WithExcerptFrom(ex);
                return r;
            })
            .ToList();
    }

    /// <summary>
    /// The query is trimmed first. An exact match on the whole name or on the name without its
    /// extension gives 0.05, a prefix gives 0.02 and a substring gives 0.01. E.g. "report" scores
    /// 0.05 against "report.pdf" and 0.02 against "report_v2.pdf".
    /// </summary>
    public static double NameBoost(string name, string query)
    {
        if (string.IsNullOrEmpty(name) || string.IsNullOrWhiteSpace(query)) return 0;
        string q = query.Trim();
        if (string.Equals(name, q, StringComparison.OrdinalIgnoreCase)) return 0.05;
        if (string.Equals(Path.GetFileNameWithoutExtension(name), q, StringComparison.OrdinalIgnoreCase)) return 0.05;
        if (name.StartsWith(q, StringComparison.OrdinalIgnoreCase)) return 0.02;
        if (name.Contains(q, StringComparison.OrdinalIgnoreCase)) return 0.01;
        return 0;
    }

    private static IReadOnlyList<SearchResult> RunFts(SearchIndex idx, string query,
        IReadOnlyList<string>? roots, SearchFilter? filter, int cap, CancellationToken ct)
    {
        var list = new List<SearchResult>(cap);
        // Any exception keeps the rows gathered so far, so a partial FTS list still reaches Merge.
        try
        {
            foreach (var row in idx.Query(query, roots, cap, filter))
            {
                if (ct.IsCancellationRequested) break;
                list.Add(SearchResult.FromHit(row));
            }
        }
        catch
        {
            // A FTS hiccup must not silently blank the semantic half.
        }
        return list;
    }

    private async Task<IReadOnlyList<SearchResult>> RunSemanticAsync(string query,
        IReadOnlyList<string>? roots, SearchFilter? filter, int cap, CancellationToken ct)
    {
        IEmbeddingProvider? embedder;
        IVectorStore? store;

        if (_injected)
        {
            embedder = _embedder;
            store = _store;
        }
        else
        {
            // Only the non-injected path consults this switch; injected tests control the half
            // through null arguments instead.
            if (!App.IsSemanticEnabled) return Array.Empty<SearchResult>();
            embedder = App.Services?.GetService<IEmbeddingProvider>();
            store = App.Services?.GetService<IVectorStore>();
        }

        if (embedder is null || store is null) return Array.Empty<SearchResult>();

        try
        {
            float[]? vec = await embedder.EmbedAsync(query, ct).ConfigureAwait(false);
            if (vec is null) return Array.Empty<SearchResult>();

            // Roots and filter are not passed to the store; they are applied to the returned hits,
            // so fewer than cap may remain.
            IReadOnlyList<VectorSearchResult> raw = await store.SearchAsync("shell-content", vec, cap, null, ct)
                .ConfigureAwait(false);

            var seenFiles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var list = new List<SearchResult>();
            foreach (var v in raw)
            {
                if (ct.IsCancellationRequested || v.Score > MaxSemanticDistance) break;

                var r = SearchResult.FromSemantic(v);
                if (string.IsNullOrEmpty(r.Path) || !InScope(r.Path, roots)) continue;
                if (filter is not null && !filter.MatchesResult(r))
                    continue;

                // Several vectors can belong to one file; only the first in store order is kept,
                // so each file takes one rank slot.
                if (seenFiles.Add(r.Path)) list.Add(r);
            }

            return list;
        }
        catch
        {
            return Array.Empty<SearchResult>();
        }
    }

    /// <summary>
    /// A path is in scope when it equals a root or lies under it after trailing separators are
    /// trimmed. E.g. root "C:\Docs\" matches "C:\Docs\a.txt" but not "C:\Docsx\a.txt". Null or
    /// empty roots match everything, and empty root entries are skipped.
    /// </summary>
    private static bool InScope(string path, IReadOnlyList<string>? roots)
    {
        if (roots is null || roots.Count == 0) return true;
        foreach (var root in roots)
        {
            if (string.IsNullOrEmpty(root)) continue;
            if (path.StartsWith(root.TrimEnd('\\', '/') + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase)
                || path.Equals(root, StringComparison.OrdinalIgnoreCase))
                return true;
        }
        return false;
    }
}
