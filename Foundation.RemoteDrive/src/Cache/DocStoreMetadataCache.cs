/*
 * Keeps inode metadata, negative lookups and a queue of pending writes in one DocStore database
 * with three tables. OpenAsync opens the database and then calls InitializeAsync, which defines
 * the stores and binds the table properties; those properties are unset until it has run. Inode
 * and negative rows are found through their Key index, then updated or deleted by Id. Negative
 * entries expire after the TTL given at construction and are removed lazily when checked. Dirty
 * rows are added without merging and later deleted or updated by Id.
 */
using System.Collections.Generic;

using System.Threading;

using System.Threading.Tasks;

using Foundation.DocStore;



namespace Foundation.RemoteDrive.Cache;



public class ChunkRecord

{
    public long Id { get; set; }

    public string Key { get; set; } = default!;

    public string Etag { get; set; } = default!;

    public long Offset { get; set; }

    public int Length { get; set; }

    public string BlobPath { get; set; } = default!;

    public DateTime LastAccessUtc { get; set; }
}



/// <summary>

/// <see cref="IMetadataCache"/> persisted in Foundation.DocStore.

/// One database with three tables: inodes, negatives, dirty.

/// </summary>

public sealed class DocStoreMetadataCache : DocStoreDatabase, IMetadataCache, IAsyncDisposable

{

    public DocStoreTable<InodeRecord, long> Inodes { get; private set; } = default!;

    public DocStoreTable<NegativeCacheRecord, long> Negatives { get; private set; } = default!;

    public DocStoreTable<DirtyWriteRecord, long> Dirty { get; private set; } = default!;



    /// <summary>
    /// Added to the current UTC time when a key is marked missing: with a 30-second TTL, the key
    /// counts as absent for the next 30 seconds.
    /// </summary>
    private readonly TimeSpan _negativeTtl;



    public DocStoreMetadataCache(IDBDatabase db, TimeSpan negativeTtl) : base(db)

    {

        _negativeTtl = negativeTtl;

    }



    public static async Task<DocStoreMetadataCache> OpenAsync(

        string cacheRoot,
        TimeSpan negativeTtl,
        CancellationToken ct = default)

    {

        var factory = new IDBFactory(cacheRoot);



        // The upgrade callback does nothing because the schema is declared afterwards in
        // InitializeAsync.
        var req = await factory.OpenAsync(

            "S3Drive.Metadata",

            1,

            (db, oldVer, newVer) =>

            {

                // InitializeAsync defines stores

            }).ConfigureAwait(false);



        // Assumes the open request produced a database; Result is dereferenced with the
        // null-forgiving operator.
        var cache = new DocStoreMetadataCache(req.Result!, negativeTtl);

        await cache.InitializeAsync(ct).ConfigureAwait(false);

        return cache;

    }



    public async Task InitializeAsync(CancellationToken ct = default)

    {

        // Inodes and negatives declare &Key, a unique index on Key, so each key has at most one
        // row. Dirty declares Key without &, so one key can have several queued writes.
        await Version(1).DefineStores(new Dictionary<string, string>

        {

            { "inodes",     "++Id, &Key, ParentPrefix, Name" },

            { "negatives",  "++Id, &Key, ExpiresUtc" },

            { "dirty",      "++Id, Key, EnqueuedUtc" },

        });



        Inodes = Table<InodeRecord, long>("inodes");

        Negatives = Table<NegativeCacheRecord, long>("negatives");

        Dirty = Table<DirtyWriteRecord, long>("dirty");

    }



    // ── TryGetAsync ───────────────────────────────────────



    public async Task<InodeRecord?> TryGetAsync(string key, CancellationToken ct = default)

    {

        // First yields null when no row has this key, which callers see as a cache miss.
        return await Inodes

            .Where(i => i.Key).Equals(key)

            .First();

    }



    // ── UpsertAsync ───────────────────────────────────────



    public async Task UpsertAsync(InodeRecord inode, CancellationToken ct = default)

    {

        var existing = await Inodes

            .Where(i => i.Key).Equals(inode.Key)

            .First();



        // Copying the stored Id makes the put overwrite the existing row instead of adding a
        // second row with the same unique Key.
        if (existing is not null)

        {

            inode.Id = existing.Id;

            await Inodes.PutAsync(inode, inode.Id);

            return;

        }



        // No row yet, so the put is given no Id and the table assigns the next auto-increment
        // value.
        await Inodes.PutAsync(inode);

    }



    // ── DeleteAsync ───────────────────────────────────────



    public async Task DeleteAsync(string key, CancellationToken ct = default)

    {

        var existing = await Inodes

            .Where(i => i.Key).Equals(key)

            .First();



        if (existing is not null)

            await Inodes.DeleteAsync(existing.Id);

    }



    // ── ListChildrenAsync ─────────────────────────────────



    public async Task<IReadOnlyList<InodeRecord>> ListChildrenAsync(string parentPrefix, CancellationToken ct = default)

    {

        // Exact equality on ParentPrefix, not a starts-with match, so only rows stored under this
        // prefix come back.
        return await Inodes

            .Where(i => i.ParentPrefix)

            .Equals(parentPrefix)

            .ToArray();
    }



    // ── IsNegativelyCachedAsync ───────────────────────────



    public async Task<bool> IsNegativelyCachedAsync(string key, CancellationToken ct = default)

    {

        var neg = await Negatives

            .Where(n => n.Key).Equals(key)

            .First();



        if (neg is null) return false;



        // An entry whose expiry equals the current time already counts as expired; it is deleted
        // here so stale rows don't pile up.
        if (neg.ExpiresUtc <= DateTime.UtcNow)

        {

            await Negatives.DeleteAsync(neg.Id);

            return false;

        }



        return true;

    }



    // ── MarkNegativeAsync ─────────────────────────────────



    public async Task MarkNegativeAsync(string key, CancellationToken ct = default)

    {

        // Expiry is computed first, so marking an already-negative key pushes its expiry forward
        // by a full TTL.
        var expires = DateTime.UtcNow + _negativeTtl;



        var existing = await Negatives

            .Where(n => n.Key).Equals(key)

            .First();



        if (existing is not null)

        {

            existing.ExpiresUtc = expires;

            await Negatives.PutAsync(existing, existing.Id);

            return;

        }



        await Negatives.PutAsync(new NegativeCacheRecord

        {

            Key = key,

            ExpiresUtc = expires

        });

    }



    // ── ClearNegativeAsync ────────────────────────────────



    public async Task ClearNegativeAsync(string key, CancellationToken ct = default)

    {

        var existing = await Negatives

            .Where(n => n.Key).Equals(key)

            .First();



        if (existing is not null)

            await Negatives.DeleteAsync(existing.Id);

    }



    // ── EnqueueDirtyAsync ─────────────────────────────────



    public Task EnqueueDirtyAsync(DirtyWriteRecord record, CancellationToken ct = default)

    {

        // Each call adds a new row, even when the same key is already queued.
        return Dirty.AddAsync(record);

    }



    // ── ListDirtyAsync ────────────────────────────────────



    public async Task<IReadOnlyList<DirtyWriteRecord>> ListDirtyAsync(CancellationToken ct = default)

    {

        return await Dirty.ToListAsync();
    }



    // ── MarkDirtyCompleteAsync ────────────────────────────



    public Task MarkDirtyCompleteAsync(long id, CancellationToken ct = default)

    {

        return Dirty.DeleteAsync(id);

    }



    // ── MarkDirtyFailedAsync ──────────────────────────────



    public async Task MarkDirtyFailedAsync(long id, string? error, CancellationToken ct = default)

    {

        // Reads every dirty row to find the Id; an unknown Id leaves the table unchanged.
        var allDirty = await Dirty.ToListAsync();

        foreach (var d in allDirty)

        {

            if (d.Id == id)

            {

                // Attempts grows by one per failure and LastError keeps only the latest message.
                d.Attempts++;

                d.LastError = error;

                await Dirty.PutAsync(d, d.Id);

                return;

            }

        }

    }



    /// <summary>
    /// Delegates to the base class's synchronous Dispose and completes at once.
    /// </summary>
    public ValueTask DisposeAsync()

    {

        Dispose();

        return ValueTask.CompletedTask;

    }
}
