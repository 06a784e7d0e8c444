using Foundation.DocStore;
using Foundation.RemoteDrive.Cache;

namespace Foundation.WebDAV.Drive.Cache;

public sealed partial class WebDavDiskChunkCache
{
    /// <summary>
    /// Returns the one semaphore for ck, creating it under _gateLock so two callers can never get
    /// different gates for the same key.
    /// </summary>
    private System.Threading.SemaphoreSlim GetGate(ChunkKey ck)
    {
        lock (_gateLock)
        {
            if (!_gates.TryGetValue(ck, out var gate))
            {
                gate = new System.Threading.SemaphoreSlim(1, 1);
                _gates[ck] = gate;
            }
            _gateRefs[ck] = _gateRefs.TryGetValue(ck, out var refs) ? refs + 1 : 1;
            return gate;
        }
    }

    /// <summary>
    /// Called after Release. Each GetGate call counts as a user, and the gate stays until the last
    /// user leaves, so a caller who fetched the gate but has not yet waited keeps it shared.
    /// </summary>
    private void ReleaseGate(ChunkKey ck)
    {
        lock (_gateLock)
        {
            if (_gateRefs.TryGetValue(ck, out var refs) && refs > 1)
            {
                _gateRefs[ck] = refs - 1;
            }
            else
            {
                // Last user gone — drop it from the dict so the
                // underlying SemaphoreSlim does not live for the cache's
                // entire lifetime.
                _gates.Remove(ck);
                _gateRefs.Remove(ck);
            }
        }
    }

    private sealed class ChunkCatalog : DocStoreDatabase
    {
        public Foundation.DocStore.DocStoreTable<ChunkRecord, long> Chunks { get; private set; } = null!;

        public ChunkCatalog(IDBDatabase db) : base(db) { }

        public async Task InitializeAsync()
        {
            // Primary key is Id (auto-increment). Key is indexed for
            // per-key invalidation. LastAccessUtc is indexed for LRU eviction.
            await Version(1).DefineStores(new Dictionary<string, string>
            {
                ["chunks"] = "++Id, Key, LastAccessUtc",
            });
            Chunks = Table<ChunkRecord, long>("chunks");
        }

        public async Task<ChunkRecord> TryGetAsync(string key, long offset, CancellationToken ct)
        {
            // The query filters only on the Key index. Offset is matched in memory across all of
            // that key's chunks, and the result is null when none match.
            var matches = await Chunks.Where(c => c.Key).Equals(key).ToArray();
            return matches.FirstOrDefault(r => r.Offset == offset);
        }

        public async Task<List<ChunkRecord>> ListByKeyAsync(string key, CancellationToken ct)
        {
            return await Chunks.Where(c => c.Key).Equals(key).ToArray();
        }

        public async Task<List<ChunkRecord>> OldestAsync(int n, CancellationToken ct)
        {
            // Loads the whole catalog and sorts it in memory, so each eviction batch costs a full
            // scan.
            var all = await Chunks.ToListAsync();
            return all.OrderBy(r => r.LastAccessUtc).Take(n).ToList();
        }

        public async Task<long> SumLengthsAsync(CancellationToken ct)
        {
            var all = await Chunks.ToListAsync();
            long total = 0;
            foreach (var r in all) total += r.Length;
            return total;
        }

        public async Task UpsertAsync(ChunkRecord row, CancellationToken ct)
        {
            // Id 0 means the row has not been stored yet. Add lets the store assign the
            // auto-increment Id, and Put replaces an existing row.
            if (row.Id == 0) { await Chunks.AddAsync(row); return; }
            await Chunks.PutAsync(row);
        }

        public Task DeleteAsync(long id, CancellationToken ct) => Chunks.DeleteAsync(id);
    }
}
