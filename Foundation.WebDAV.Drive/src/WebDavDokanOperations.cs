/*
 * Translates Dokan's Windows file-system callbacks into operations on a WebDAV server, answering
 * lookups from a metadata cache and reading clean file data through a chunk cache. CreateFile
 * resolves the path through ResolveOrFault: cache, then negative cache, then a parent-directory
 * seed, then a single PROPFIND. It registers the open with the lock manager and stores a
 * FileContext in info.Context, which every later callback reads back. Writes, truncations and size
 * changes go to a local scratch file, seeded from the server on first touch, and mark the context
 * dirty. Cleanup either uploads that scratch file at once or queues it for write-back, and it
 * performs deletes that DeleteFile or DeleteDirectory accepted earlier. CloseFile then releases
 * the open registration and disposes the context, so the expected order is CreateFile, any reads
 * and writes, Cleanup, CloseFile, with every async dependency awaited synchronously.
 */
using System.IO;
using System.Security.AccessControl;
using DokanNet;
using Foundation.RemoteDrive.Cache;
using Foundation.RemoteDrive.FileHandles;
using Foundation.RemoteDrive.Internal;
using Foundation.RemoteDrive.Locking;
using Foundation.WebDAV.Client;
using Foundation.WebDAV.Drive.Cache;
using Foundation.WebDAV.Drive.WriteBack;
using Microsoft.Extensions.Logging;

namespace Foundation.WebDAV.Drive;

/// <summary>
/// <c>DokanNet.IDokanOperations</c> implementation backed by the SDK's <see cref="WebDavClient"/>,
/// metadata cache, chunk cache, lock manager, seeder, and write-back queue. This is the
/// WebDAV-specific driver called by the Dokan user-mode file-system kernel binary.
/// </summary>
public sealed class WebDavDokanOperations : IDokanOperations
{
    /// <summary>
    /// ReadOnly gates creates, writes, truncation, deletes and moves. MountId is the owner passed
    /// to every lock-manager call. CacheRoot is where scratch files are placed, and SyncOnClose
    /// picks how Cleanup hands dirty content to the write-back queue.
    /// </summary>
    private readonly WebDavDriveOptions _opts;
    private readonly WebDavClient _client;
    /// <summary>
    /// Holds InodeRecords by remote key, a negative cache of keys known to be absent, and the
    /// dirty-write queue used on the SyncOnClose path.
    /// </summary>
    private readonly IMetadataCache _meta;
    /// <summary>
    /// Serves reads for handles with no dirty scratch file, given the key and the etag captured
    /// when the handle was opened.
    /// </summary>
    private readonly IChunkCache _chunks;
    /// <summary>
    /// Tracks open registrations (released in CloseFile) and write leases (released in Cleanup or
    /// on a failed create).
    /// </summary>
    private readonly ILockManager _locks;
    /// <summary>
    /// Populates _meta from server listings; FindFiles, DeleteDirectory and ResolveOrFault call it
    /// before consulting the cache.
    /// </summary>
    private readonly WebDavSeeder _seeder;
    private readonly WebDavWriteBackQueue _writeBack;
    /// <summary>
    /// Converts Windows paths to remote keys under RootPrefix and splits keys into parent prefix
    /// and name.
    /// </summary>
    private readonly KeyMapper _keys;
    private readonly ILogger<WebDavDokanOperations>? _log;

    /// <summary>
    /// Every collaborator except the logger is required and is null-checked eagerly, so a
    /// misconfigured mount fails at construction rather than on the first file-system callback.
    /// </summary>
    public WebDavDokanOperations(
        WebDavDriveOptions opts,
        WebDavClient client,
        IMetadataCache meta,
        IChunkCache chunks,
        ILockManager locks,
        WebDavSeeder seeder,
        WebDavWriteBackQueue writeBack,
        ILogger<WebDavDokanOperations>? log)
    {
        _opts = opts ?? throw new ArgumentNullException(nameof(opts));
        _client = client ?? throw new ArgumentNullException(nameof(client));
        _meta = meta ?? throw new ArgumentNullException(nameof(meta));
        _chunks = chunks ?? throw new ArgumentNullException(nameof(chunks));
        _locks = locks ?? throw new ArgumentNullException(nameof(locks));
        _seeder = seeder ?? throw new ArgumentNullException(nameof(seeder));
        _writeBack = writeBack ?? throw new ArgumentNullException(nameof(writeBack));
        _keys = new KeyMapper(_opts.RootPrefix);
        _log = log;
    }

    // ------------------------------------------------------------------
    // Lifecycle
    // ------------------------------------------------------------------

    public NtStatus Mounted(string mountPoint, IDokanFileInfo info)
    {
        _log?.LogInformation("Dokan mounted at {MountPoint}", mountPoint);
        return DokanResult.Success;
    }

    /// <summary>
    /// Only logs; no cache, scratch file or write-back work is flushed here.
    /// </summary>
    public NtStatus Unmounted(IDokanFileInfo info)
    {
        _log?.LogInformation("Dokan unmounted");
        return DokanResult.Success;
    }

    // ------------------------------------------------------------------
    // Volume / capacity info
    // ------------------------------------------------------------------

    public NtStatus GetVolumeInformation(
        out string volumeLabel,
        out FileSystemFeatures features,
        out string fileSystemName,
        out uint maximumComponentLength,
        IDokanFileInfo info)
    {
        // A null VolumeLabel falls back to the fixed label.
        volumeLabel = _opts.VolumeLabel ?? "WebDAV Drive";
        // Names keep their case and are Unicode, but no case-sensitive-search flag is advertised.
        features =
            FileSystemFeatures.CasePreservedNames |
            FileSystemFeatures.UnicodeOnDisk;

        // Read-only mounts also advertise the volume as read-only, matching the AccessDenied
        // results the mutating callbacks return.
        if (_opts.ReadOnly)
        {
            features |= FileSystemFeatures.ReadOnlyVolume;
        }

        fileSystemName = "Foundation.WebDAV";
        // Longest single path component reported to Windows, in characters.
        maximumComponentLength = 255;
        return DokanResult.Success;
    }

    /// <summary>
    /// No quota is fetched from the server; both capacity figures are fixed constants.
    /// </summary>
    public NtStatus GetDiskFreeSpace(
        out long freeBytesAvailable,
        out long totalNumberOfBytes,
        out long totalNumberOfFreeBytes,
        IDokanFileInfo info)
    {
        // The total is a fixed 2^62 − 1 bytes, large enough that size checks made by copy tools do
        // not refuse a transfer.
        totalNumberOfBytes = 4_611_686_018_427_387_903L;
        // Read-only mounts report zero free bytes; otherwise free equals total, so the drive
        // always looks empty and unbounded.
        totalNumberOfFreeBytes = _opts.ReadOnly ? 0L : 4_611_686_018_427_387_903L;
        freeBytesAvailable = totalNumberOfFreeBytes;
        return DokanResult.Success;
    }

    // ------------------------------------------------------------------
    // Create / Open
    // ------------------------------------------------------------------

    public NtStatus CreateFile(
        string fileName,
        DokanNet.FileAccess access,
        System.IO.FileShare share,
        System.IO.FileMode mode,
        System.IO.FileOptions options,
        System.IO.FileAttributes attributes,
        IDokanFileInfo info)
    {
        // Remote key for the requested path; the directory branch below uses existing.Key instead,
        // which may carry a trailing slash.
        var key = _keys.ToRemoteKey(fileName);

        // A directory request, or an existing directory, takes the collection branch.
        bool isDirectory = info.IsDirectory
            || (attributes & FileAttributes.Directory) != 0;
        // May go to the network: ResolveOrFault can seed the parent directory and issue a PROPFIND
        // before returning null for an absent path.
        var existing = ResolveOrFault(fileName);
        // Also taken when the caller did not ask for a directory but the path already resolves to
        // one, so opening a folder without the directory flag still succeeds.
        if (isDirectory || (existing?.IsDirectory ?? false))
        {
            if (existing is null)
            {
                // Only create-style modes make a new collection; Open, Truncate and Append on a
                // missing directory give PathNotFound.
                if (mode == FileMode.CreateNew || mode == FileMode.Create || mode == FileMode.OpenOrCreate)
                {
                    return CreateCollectionInternal(fileName, access, info);
                }

                return DokanResult.PathNotFound;
            }

            // Reached when a directory was requested and the path exists as a file.
            if (!existing.IsDirectory)
            {
                // Target is a file but caller asked for a directory.
                return NtStatus.NotADirectory;
            }

            // CreateNew must fail on any existing target, including the root's synthetic record.
            if (mode == FileMode.CreateNew)
            {
                return DokanResult.AlreadyExists;
            }

            // Set explicitly because the branch can be entered from a plain open of an existing
            // directory.
            info.IsDirectory = true;
            // The open is registered with the lock manager even for directories; its lease id is
            // kept so CloseFile can release it.
            var lease = _locks.RegisterOpenAsync(
                key: existing.Key,
                grantedAccess: (uint)access,
                shareAccess: 0u,
                owner: _opts.MountId).GetAwaiter().GetResult().LeaseId;

            // Directory contexts never get a scratch path or write lease, so Cleanup takes its
            // early-return path for them unless a delete is pending.
            var dctx = new FileContext
            {
                Inode = existing,
                Key = existing.Key,
                IsDirectory = true,
                OpenEtag = existing.Etag,
                GrantedAccess = (uint)access,
                Size = existing.Size,
                LeaseId = lease
            };
            info.Context = dctx;
            return DokanResult.Success;
        }

        // From here on the target is, or will be, a plain file.
        if (existing is null)
        {
            if (mode == FileMode.CreateNew || mode == FileMode.Create || mode == FileMode.OpenOrCreate)
            {
                // Checked only inside the create path; opening an existing file on a read-only
                // mount is refused further down only when write access is requested.
                if (_opts.ReadOnly)
                {
                    return DokanResult.AccessDenied;
                }

                return CreateNewFileInternal(fileName, key, access, info);
            }

            // Open, Truncate and Append on a missing file report FileNotFound.
            return DokanResult.FileNotFound;
        }

        // CreateNew on an existing file fails before any lease is taken.
        if (mode == FileMode.CreateNew)
        {
            return DokanResult.FileExists;
        }

        if (IsWriteAccess(access) && _opts.ReadOnly)
        {
            return DokanResult.AccessDenied;
        }

        // Registered for every opened file, read or write; CloseFile releases it through
        // ctx.LeaseId.
        var leaseToken = _locks.RegisterOpenAsync(
            key: existing.Key,
            grantedAccess: (uint)access,
            shareAccess: 0u,
            owner: _opts.MountId).GetAwaiter().GetResult().LeaseId;

        // A write lease is best-effort: if acquisition throws or yields null, the handle still
        // opens with WriteLeaseId null, and Cleanup skips the release.
        string? writeLease = null;
        if (IsWriteAccess(access) && !_opts.ReadOnly)
        {
            try
            {
                // Leases taken here last 300 seconds unless Cleanup or a failure path releases
                // them sooner.
                writeLease = _locks.AcquireWriteLeaseAsync(
                    key: existing.Key,
                    owner: _opts.MountId,
                    timeoutSeconds: 300).GetAwaiter().GetResult()?.LeaseId;
            }
            catch (Exception ex)
            {
                _log?.LogDebug(ex, "CreateFile write-lease acquire failed for {Key}", existing.Key);
            }
        }

        var ctx = new FileContext
        {
            Inode = existing,
            Key = existing.Key,
            IsDirectory = false,
            OpenEtag = existing.Etag,
            GrantedAccess = (uint)access,
            Size = existing.Size,
            LeaseId = leaseToken,
            WriteLeaseId = writeLease
        };

        // Only a path is reserved here; the scratch file itself is created lazily by
        // EnsureScratchOpen on the first write, truncation or size change. Read-only handles get
        // no scratch path.
        if (!_opts.ReadOnly)
        {
            ctx.ScratchId = ScratchFiles.NewScratchId();
            ctx.ScratchPath = ScratchFiles.PathFor(_opts.CacheRoot, ctx.ScratchId);
            info.Context = ctx;
        }
        else
        {
            info.Context = ctx;
        }

        // Truncate and Create on an existing file both overwrite, so scratch is opened without
        // seeding and cut to zero. Marking the context dirty makes Cleanup upload the empty
        // content even if nothing is written afterwards.
        if (mode == FileMode.Truncate || mode == FileMode.Create)
        {
            try
            {
                EnsureScratchOpen(ctx, seedFromServer: false);
                ctx.Scratch!.SetLength(0);
                ctx.Scratch.Flush();
                ctx.Size = 0;
                ctx.Inode.Size = 0;
                ctx.Dirty = true;
            }
            catch (Exception ex)
            {
                _log?.LogWarning(ex, "CreateFile truncate failed for {Key}", existing.Key);
                // The write lease is released first, then CloseFile releases the open registration
                // and clears info.Context, so a failed truncate leaves no handle state behind.
                ReleaseWriteLease(ctx);
                CloseFile(fileName, info);
                return DokanResult.Error;
            }
        }

        return DokanResult.Success;
    }

    /// <summary>
    /// Create a brand-new file at <paramref name="key"/>. Stages content in scratch; flushes to
    /// the server on Cleanup.
    /// </summary>
    private NtStatus CreateNewFileInternal(
        string fileName,
        string key,
        DokanNet.FileAccess access,
        IDokanFileInfo info)
    {
        // The new file's record is built locally; nothing is sent to the server until Cleanup
        // uploads the scratch file.
        var parent = _keys.ParentPrefixOf(key);
        var name = _keys.NameOf(key);
        var now = DateTime.UtcNow;
        // An empty Etag marks content the server has never seen: WriteFile and SetEndOfFile then
        // never try to seed scratch from the server, and Cleanup passes the empty etag on to
        // write-back.
        var inode = new InodeRecord
        {
            Key = key,
            ParentPrefix = parent,
            Name = name,
            IsDirectory = false,
            Size = 0,
            Etag = string.Empty,
            ContentType = null,
            LastModifiedUtc = now,
            LastSyncedUtc = now,
            CreationTimeUtc = now,
            Dirty = true
        };

        // Cached immediately so GetFileInformation, FindFiles and later ResolveOrFault calls see
        // the file before it has been uploaded.
        _meta.UpsertAsync(inode).GetAwaiter().GetResult();
        // Clears any earlier "absent" verdict for this key, which ResolveOrFault would otherwise
        // return as null before checking anything else.
        _meta.ClearNegativeAsync(key).GetAwaiter().GetResult();

        // The path is reserved but not created. If the handle is closed without a write, Cleanup
        // creates an empty file at this path so the new file still reaches the server.
        var scratchId = ScratchFiles.NewScratchId();
        var scratchPath = ScratchFiles.PathFor(_opts.CacheRoot, scratchId);

        // Best-effort as in CreateFile: a failed acquisition leaves WriteLeaseId null and the
        // create still succeeds.
        FileLock? leaseToken = null;
        try
        {
            leaseToken = _locks.AcquireWriteLeaseAsync(
                key: key,
                owner: _opts.MountId,
                timeoutSeconds: 300).GetAwaiter().GetResult();
        }
        catch (Exception ex)
        {
            _log?.LogDebug(ex, "CreateFile new write-lease acquire failed for {Key}", key);
        }

        var openLease = _locks.RegisterOpenAsync(
            key: key,
            grantedAccess: (uint)access,
            shareAccess: 0u,
            owner: _opts.MountId).GetAwaiter().GetResult().LeaseId;

        // Dirty starts true, so even an unwritten new file is uploaded by Cleanup.
        var ctx = new FileContext
        {
            Inode = inode,
            Key = key,
            IsDirectory = false,
            OpenEtag = string.Empty,
            GrantedAccess = (uint)access,
            Size = 0,
            Dirty = true,
            ScratchId = scratchId,
            ScratchPath = scratchPath,
            LeaseId = openLease,
            WriteLeaseId = leaseToken?.LeaseId
        };
        info.Context = ctx;

        _log?.LogInformation("CreateFile({FileName}) NEW -> SUCCESS key='{Key}'", fileName, key);
        return DokanResult.Success;
    }

    /// <summary>
    /// Create a collection (WebDAV directory) via MKCOL, cache its record and clear the
    /// negative cache for both the trailing-slash and the plain key form.
    /// </summary>
    private NtStatus CreateCollectionInternal(
        string fileName,
        DokanNet.FileAccess access,
        IDokanFileInfo info)
    {
        // Checked again here because this helper is also entered directly from CreateFile's
        // directory branch.
        if (_opts.ReadOnly)
        {
            return DokanResult.AccessDenied;
        }

        var key = _keys.ToRemoteKey(fileName);
        // An empty key is the mount root, which always exists.
        if (string.IsNullOrEmpty(key))
        {
            return DokanResult.AlreadyExists;
        }

        // Collections are addressed with a trailing slash, e.g. "docs/reports" becomes
        // "docs/reports/"; a key that already ends in one is kept as is.
        var collectionKey = key.EndsWith('/') ? key : key + "/";

        try
        {
            // MKCOL runs first; if it throws, nothing is cached and the caller gets Error.
            _client.CreateCollectionAsync(collectionKey).GetAwaiter().GetResult();
        }
        catch (Exception ex)
        {
            _log?.LogWarning(ex, "CreateCollection({FileName}) MKCOL failed", fileName);
            return DokanResult.Error;
        }

        var now = DateTime.UtcNow;
        // Parent and name are taken from the form without the trailing slash, while the record
        // itself is stored under the slash form.
        var parentPrefix = _keys.ParentPrefixOf(collectionKey.TrimEnd('/'));
        var winPath = _keys.NameOf(collectionKey.TrimEnd('/'));
        var inode = new InodeRecord
        {
            Key = collectionKey,
            ParentPrefix = parentPrefix,
            Name = winPath,
            IsDirectory = true,
            IsSyntheticPrefix = false,
            Size = 0,
            Etag = string.Empty,
            LastModifiedUtc = now,
            LastSyncedUtc = now,
            CreationTimeUtc = now
        };
        _meta.UpsertAsync(inode).GetAwaiter().GetResult();

        // Both forms are cleared because ResolveOrFault checks the negative cache under the plain
        // key and probes the cache under the key plus "/".
        _meta.ClearNegativeAsync(collectionKey).GetAwaiter().GetResult();
        _meta.ClearNegativeAsync(key).GetAwaiter().GetResult();

        var leaseToken = _locks.RegisterOpenAsync(
            key: collectionKey,
            grantedAccess: (uint)access,
            shareAccess: 0u,
            owner: _opts.MountId).GetAwaiter().GetResult().LeaseId;

        var ctx = new FileContext
        {
            Inode = inode,
            Key = collectionKey,
            IsDirectory = true,
            OpenEtag = string.Empty,
            GrantedAccess = (uint)access,
            Size = 0,
            LeaseId = leaseToken
        };
        info.Context = ctx;
        // Marks the new handle as a directory for Dokan, matching the context's IsDirectory.
        info.IsDirectory = true;

        _log?.LogInformation("CreateCollection({FileName}) -> SUCCESS collection='{Key}'", fileName, collectionKey);
        return DokanResult.Success;
    }

    // ------------------------------------------------------------------
    // Cleanup / CloseFile
    // ------------------------------------------------------------------

    public void Cleanup(string fileName, IDokanFileInfo info)
    {
        // The context can be null when CreateFile failed or already tore the handle down.
        var ctx = info.Context as FileContext;
        var key = ctx?.Key;
        // Set by Dokan only after DeleteFile or DeleteDirectory accepted the delete; those
        // callbacks do no deleting themselves.
        var deleting = info.DeletePending;

        _log?.LogInformation(
            "Cleanup({FileName}) key='{Key}' dirty={Dirty} delete={Delete}",
            fileName, key, ctx?.Dirty ?? false, deleting);

        // Skipped on read-only mounts, where DeleteFile and DeleteDirectory already refuse the
        // request.
        if (deleting && ctx is not null && !_opts.ReadOnly)
        {
            // Delete-on-close: drop the scratch copy, then delete on the server and in the cache.
            try { ctx.Scratch?.Dispose(); } catch { /* best-effort */ }
            ctx.Scratch = null;
            // Any unsaved content is discarded; the file is going away.
            ctx.Dirty = false;

            if (!string.IsNullOrEmpty(ctx.ScratchPath))
            {
                try { File.Delete(ctx.ScratchPath); } catch { /* best-effort */ }
            }

            try
            {
                // Server delete runs first; the cache record is dropped and the key marked absent
                // only if it succeeds. Otherwise the failure is logged and the cache keeps the
                // entry.
                _client.DeleteAsync(ctx.Key, CancellationToken.None).GetAwaiter().GetResult();
                _meta.DeleteAsync(ctx.Key).GetAwaiter().GetResult();
                _meta.MarkNegativeAsync(ctx.Key).GetAwaiter().GetResult();
                _log?.LogInformation("Cleanup delete-on-close: deleted '{Key}'", ctx.Key);
            }
            catch (Exception ex)
            {
                _log?.LogWarning(ex, "Cleanup delete-on-close failed for {Key}", ctx.Key);
            }

            // The open registration is left for CloseFile to release.
            ReleaseWriteLease(ctx);

            return;
        }

        // A new file that was never written has no scratch file yet; an empty one is created so
        // the file still reaches the server.
        if (ctx is not null && ctx.Dirty && ctx.Scratch is null
            && !string.IsNullOrEmpty(ctx.ScratchPath) && !File.Exists(ctx.ScratchPath))
        {
            try
            {
                // No seeding: this case is a dirty context with no scratch file, such as a
                // never-written new file, so an empty file is all that is needed.
                EnsureScratchOpen(ctx, seedFromServer: false);
            }
            catch (Exception ex)
            {
                _log?.LogWarning(ex, "Cleanup scratch create failed for {Key}", key);
            }
        }

        // Nothing to upload when there is no context, the handle is clean, or no scratch file
        // exists. This covers directories and read-only handles. Only the write lease is dropped
        // here.
        if (ctx is null || !ctx.Dirty || string.IsNullOrEmpty(ctx.ScratchPath) || !File.Exists(ctx.ScratchPath))
        {
            if (ctx is not null)
                ReleaseWriteLease(ctx);
            return;
        }

        // Flushed and closed before the path is handed to write-back, so the upload reads complete
        // bytes from a file this handle no longer holds open.
        try { ctx.Scratch?.Flush(); } catch { /* best-effort */ }
        try { ctx.Scratch?.Dispose(); } catch { /* best-effort */ }
        ctx.Scratch = null;

        // OpenEtag is the etag captured when the handle was opened (empty for a new file). Size is
        // the handle's tracked length, not the scratch file's.
        var dw = new DirtyWriteRecord
        {
            Key = ctx.Key,
            ScratchPath = ctx.ScratchPath,
            OpenEtag = ctx.OpenEtag,
            Size = ctx.Size,
            EnqueuedUtc = DateTime.UtcNow
        };

        try
        {
            // With SyncOnClose, the record is persisted in the metadata dirty queue and then
            // uploaded before Cleanup returns, and Dirty is cleared only if the upload succeeds.
            // Otherwise it is queued and Cleanup returns without waiting.
            if (_opts.SyncOnClose)
            {
                _meta.EnqueueDirtyAsync(dw).GetAwaiter().GetResult();
                _writeBack.FlushOneAsync(dw, CancellationToken.None).GetAwaiter().GetResult();
                ctx.Dirty = false;
            }
            else
            {
                _writeBack.EnqueueAsync(dw, CancellationToken.None).GetAwaiter().GetResult();
            }
        }
        catch (Exception ex)
        {
            // A failed upload or enqueue is only logged; the lease release below still runs.
            _log?.LogWarning(ex, "Cleanup write-back failed for {Key}", key);
        }

        // Same release as ReleaseWriteLease, but a failure is logged at debug level instead of
        // being swallowed silently.
        if (!string.IsNullOrEmpty(ctx.WriteLeaseId))
        {
            try
            {
                _locks.ReleaseWriteLeaseAsync(
                    leaseId: ctx.WriteLeaseId,
                    owner: _opts.MountId).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                _log?.LogDebug(ex, "Release write lease failed for {Key}", key);
            }
            ctx.WriteLeaseId = null;
        }
    }

    /// <summary>
    /// Releases the handle's write lease, if it holds one; a failed release is ignored and the
    /// lease is forgotten either way.
    /// </summary>
    private void ReleaseWriteLease(FileContext ctx)
    {
        // Contexts opened without a lease, or already released, are a no-op, so calling this twice
        // is harmless.
        if (string.IsNullOrEmpty(ctx.WriteLeaseId))
            return;
        try
        {
            _locks.ReleaseWriteLeaseAsync(
                leaseId: ctx.WriteLeaseId,
                owner: _opts.MountId).GetAwaiter().GetResult();
        }
        catch { /* best-effort */ }
        // Cleared even when the release threw, so the lease is never released twice from this
        // handle.
        ctx.WriteLeaseId = null;
    }

    public void CloseFile(string fileName, IDokanFileInfo info)
    {
        var ctx = info.Context as FileContext;
        var key = ctx?.Key;
        _log?.LogInformation("CloseFile key='{Key}'", key);

        // Releases the registration taken in CreateFile or the create helpers; a failure is logged
        // and the close still completes.
        if (ctx is not null && !string.IsNullOrEmpty(ctx.LeaseId))
        {
            try
            {
                _locks.ReleaseOpenAsync(ctx.LeaseId).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                _log?.LogDebug(ex, "Release open registration failed for {Key}", key);
            }
        }

        ctx?.Dispose();
        // Cleared so any callback arriving after close sees no context and returns
        // InvalidParameter.
        info.Context = null;
    }

    // ------------------------------------------------------------------
    // Read / Write
    // ------------------------------------------------------------------

    public NtStatus ReadFile(
        string fileName,
        byte[] buffer,
        out int bytesRead,
        long offset,
        IDokanFileInfo info)
    {
        bytesRead = 0;
        var ctx = info.Context as FileContext;
        if (ctx is null)
        {
            return DokanResult.InvalidParameter;
        }

        // Directory handles cannot be read as byte streams.
        if (ctx.IsDirectory)
        {
            return DokanResult.AccessDenied;
        }

        // Reading at or past the tracked size returns Success with zero bytes, which Windows
        // treats as end of file.
        if (offset >= ctx.Size)
        {
            return DokanResult.Success;
        }

        // Clamped to both the buffer and the remaining bytes; e.g. Size 10, offset 4 and a
        // 4096-byte buffer give want = 6. The cast is safe because the result never exceeds
        // buffer.Length.
        var want = (int)Math.Min(buffer.Length, ctx.Size - offset);
        if (want <= 0)
        {
            return DokanResult.Success;
        }

        try
        {
            // A dirty handle with scratch open reads its own unsaved writes from scratch. Locking
            // ctx keeps WriteFile from moving Position between the seek and the read.
            if (ctx.Dirty && ctx.Scratch is not null)
            {
                lock (ctx)
                {
                    ctx.Scratch.Position = offset;
                    bytesRead = ctx.Scratch.Read(buffer, 0, want);
                }
                return DokanResult.Success;
            }

            // The buffer is pinned so its address stays valid while the chunk cache copies into it
            // through a raw pointer; the pin is always released in the finally block.
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(
                buffer, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                // Clean reads go through the chunk cache, keyed by the remote key and the etag
                // seen when the handle was opened.
                var n = _chunks.ReadAsync(
                    key: ctx.Key,
                    currentEtag: ctx.OpenEtag,
                    offset: offset,
                    length: want,
                    buffer: handle.AddrOfPinnedObject(),
                    ct: CancellationToken.None).GetAwaiter().GetResult();
                // The chunk cache may return fewer bytes than requested; the count is passed back
                // as is.
                bytesRead = n;
                return DokanResult.Success;
            }
            finally
            {
                handle.Free();
            }
        }
        catch (Exception ex)
        {
            _log?.LogWarning(ex, "ReadFile('{Key}') offset={Offset} -> error", ctx.Key, offset);
            return DokanResult.Error;
        }
    }

    public NtStatus WriteFile(
        string fileName,
        byte[] buffer,
        out int bytesWritten,
        long offset,
        IDokanFileInfo info)
    {
        bytesWritten = 0;
        // Rejected before the context is even inspected.
        if (_opts.ReadOnly)
        {
            return DokanResult.AccessDenied;
        }

        var ctx = info.Context as FileContext;
        if (ctx is null)
        {
            return DokanResult.InvalidParameter;
        }

        if (ctx.IsDirectory)
        {
            return DokanResult.AccessDenied;
        }

        try
        {
            // Pre-existing file: seed scratch from the server on first Write so we never silently
            // drop previous content.
            bool seedFromServer = !string.IsNullOrEmpty(ctx.OpenEtag) && ctx.Inode.Size > 0;
            // Seeding is needed only for content that exists on the server: a 1,000-byte file with
            // an etag is seeded, while a new file (empty etag) or a zero-byte file is not.
            // EnsureScratchOpen returns immediately after the first call.
            EnsureScratchOpen(ctx, seedFromServer);

            // The whole buffer is always written; there are no short writes.
            int n = buffer.Length;
            lock (ctx)
            {
                // For append-style writes Dokan sets WriteToEndOfFile, and the scratch file's
                // current length replaces the supplied offset.
                long writeOffset = info.WriteToEndOfFile
                    ? ctx.Scratch!.Length
                    : offset;

                ctx.Scratch!.Position = writeOffset;
                ctx.Scratch.Write(buffer, 0, n);
                // Flushed on every write so the on-disk scratch is complete whenever Cleanup hands
                // its path to write-back.
                ctx.Scratch.Flush();

                // Writes only grow the size: at size 100, 20 bytes at offset 90 give 110, while 10
                // bytes at offset 0 keep 100. Only SetEndOfFile and truncate shrink it.
                long newSize = Math.Max(ctx.Size, writeOffset + n);
                ctx.Size = newSize;
                ctx.Inode.Size = newSize;
                ctx.Inode.LastModifiedUtc = DateTime.UtcNow;
                // Dirty both routes later reads to scratch and makes Cleanup upload the file.
                ctx.Dirty = true;
            }

            bytesWritten = n;
            return DokanResult.Success;
        }
        catch (Exception ex)
        {
            _log?.LogWarning(ex, "WriteFile('{Key}') offset={Offset} -> error", ctx.Key, offset);
            return DokanResult.Error;
        }
    }

    /// <summary>
    /// Only flushes the local scratch file; nothing goes to the server until Cleanup.
    /// </summary>
    public NtStatus FlushFileBuffers(string fileName, IDokanFileInfo info)
    {
        var ctx = info.Context as FileContext;
        try { ctx?.Scratch?.Flush(); } catch { /* best-effort */ }
        return DokanResult.Success;
    }

    // ------------------------------------------------------------------
    // File information / directory enumeration
    // ------------------------------------------------------------------

    public NtStatus GetFileInformation(
        string fileName,
        out FileInformation fileInfo,
        IDokanFileInfo info)
    {
        fileInfo = default;
        var ctx = info.Context as FileContext;
        // An open handle reports its context inode, which reflects local writes and size changes;
        // without one the path is resolved, possibly over the network.
        var inode = ctx?.Inode ?? ResolveOrFault(fileName);
        if (inode is null)
        {
            return DokanResult.FileNotFound;
        }

        fileInfo = ToFileInformation(inode);
        return DokanResult.Success;
    }

    public NtStatus FindFiles(
        string fileName,
        out IList<FileInformation> files,
        IDokanFileInfo info)
    {
        files = [];
        var ctx = info.Context as FileContext;
        // Enumeration needs a directory handle opened by CreateFile.
        if (ctx is null || !ctx.IsDirectory)
        {
            return NtStatus.NotADirectory;
        }

        // Builds the child prefix: the root key "" stays "", "docs" becomes "docs/", and "docs/"
        // is kept unchanged.
        var childPrefix = ctx.Key.Length == 0
            ? string.Empty
            : (ctx.Key.EndsWith('/') ? ctx.Key : ctx.Key + "/");

        // Ensure the relevant directory is cached before enumeration.
        // This populates the cache that the subsequent ListChildrenAsync query consults.
        try
        {
            _seeder.SeedDirectoryAsync(childPrefix, CancellationToken.None).GetAwaiter().GetResult();
        }
        catch (Exception ex)
        {
            // A failed seed is only logged; the listing then returns whatever the cache already
            // holds.
            _log?.LogWarning(ex, "FindFiles seed failed for {Prefix}", childPrefix);
        }

        var entries = _meta.ListChildrenAsync(childPrefix).GetAwaiter().GetResult();

        var result = new List<FileInformation>(entries.Count);
        
        foreach (var e in entries)
        {
            var fi = ToFileInformation(e);
            // Collection names may be cached with a trailing slash, which Windows must not see in
            // a file name.
            fi.FileName = e.Name.TrimEnd('/');
            result.Add(fi);
        }

        files = result;
        _log?.LogInformation("FindFiles(prefix='{Prefix}') -> {Count} entries", childPrefix, result.Count);
        return DokanResult.Success;
    }

    /// <summary>
    /// Returning NotImplemented makes DokanNet call FindFiles instead and apply the search pattern
    /// itself.
    /// </summary>
    public NtStatus FindFilesWithPattern(
        string fileName,
        string searchPattern,
        out IList<FileInformation> files,
        IDokanFileInfo info)
    {
        files = [];
        return DokanResult.NotImplemented;
    }

    /// <summary>
    /// No alternate data streams are reported.
    /// </summary>
    public NtStatus FindStreams(
        string fileName,
        out IList<FileInformation> streams,
        IDokanFileInfo info)
    {
        streams = [];
        return DokanResult.NotImplemented;
    }

    // ------------------------------------------------------------------
    // Attribute / time / size mutations
    // ------------------------------------------------------------------

    public NtStatus SetFileAttributes(
        string fileName,
        System.IO.FileAttributes attributes,
        IDokanFileInfo info)
    {
        // WebDAV has no standard attribute semantics. We accept the call to
        // keep Explorer / robocopy happy, but don't persist the attributes.
        return DokanResult.Success;
    }

    public NtStatus SetFileTime(
        string fileName,
        DateTime? creationTime,
        DateTime? lastAccessTime,
        DateTime? lastWriteTime,
        IDokanFileInfo info)
    {
        // Refused on read-only mounts even though nothing would reach the server.
        if (_opts.ReadOnly)
        {
            return DokanResult.AccessDenied;
        }

        var ctx = info.Context as FileContext;
        // Times can only be set through an open handle; path-only calls get InvalidParameter.
        if (ctx?.Inode is null)
        {
            return DokanResult.InvalidParameter;
        }

        // Values are normalised to UTC and stored on the context's inode; lastAccessTime is
        // ignored because ToFileInformation reports access time as the modified time.
        if (creationTime.HasValue)
        {
            ctx.Inode.CreationTimeUtc = creationTime.Value.ToUniversalTime();
        }

        if (lastWriteTime.HasValue)
        {
            ctx.Inode.LastModifiedUtc = lastWriteTime.Value.ToUniversalTime();
        }

        // Deliberately not persisted to the server.
        return DokanResult.Success;
    }

    /// <summary>
    /// Truncates or extends through scratch, so the new length is uploaded by Cleanup like any
    /// write.
    /// </summary>
    public NtStatus SetEndOfFile(string fileName, long length, IDokanFileInfo info)
    {
        if (_opts.ReadOnly)
        {
            return DokanResult.AccessDenied;
        }

        var ctx = info.Context as FileContext;
        if (ctx is null || ctx.IsDirectory)
        {
            return DokanResult.InvalidParameter;
        }

        try
        {
            // Same seeding rule as WriteFile, so resizing an existing file keeps its current bytes
            // up to the new length.
            bool seedFromServer = !string.IsNullOrEmpty(ctx.OpenEtag) && ctx.Inode.Size > 0;
            EnsureScratchOpen(ctx, seedFromServer);
            // E.g. a 1,000-byte file set to 400 leaves scratch, ctx.Size and the inode size all at
            // 400, marked dirty for upload.
            ctx.Scratch!.SetLength(length);
            ctx.Scratch.Flush();
            ctx.Size = length;
            ctx.Inode.Size = length;
            ctx.Inode.LastModifiedUtc = DateTime.UtcNow;
            ctx.Dirty = true;
            return DokanResult.Success;
        }
        catch (Exception ex)
        {
            _log?.LogWarning(ex, "SetEndOfFile('{Key}') -> error", ctx.Key);
            return DokanResult.Error;
        }
    }

    public NtStatus SetAllocationSize(string fileName, long length, IDokanFileInfo info)
    {
        // WebDAV has no allocation-size concept; ignore.
        return DokanResult.Success;
    }

    // ------------------------------------------------------------------
    // Delete / Move
    // ------------------------------------------------------------------

    public NtStatus DeleteFile(string fileName, IDokanFileInfo info)
    {
        // Dokan calls this to ask whether a delete may proceed; returning Success lets it set
        // DeletePending for Cleanup.
        if (_opts.ReadOnly)
        {
            return DokanResult.AccessDenied;
        }

        var ctx = info.Context as FileContext;
        if (ctx is null)
        {
            return DokanResult.InvalidParameter;
        }

        // Directories must go through DeleteDirectory, which checks for children.
        if (ctx.IsDirectory)
        {
            return DokanResult.AccessDenied;
        }

        // Deferred: the actual server DELETE + negative-cache + meta drop
        // happens in Cleanup when info.DeletePending == true.
        return DokanResult.Success;
    }

    public NtStatus DeleteDirectory(string fileName, IDokanFileInfo info)
    {
        if (_opts.ReadOnly)
        {
            return DokanResult.AccessDenied;
        }

        var ctx = info.Context as FileContext;
        if (ctx is null)
        {
            return DokanResult.InvalidParameter;
        }

        if (!ctx.IsDirectory)
        {
            return NtStatus.NotADirectory;
        }

        // Children are listed under the slash form, matching how FindFiles builds its prefix.
        var prefix = ctx.Key.EndsWith('/') ? ctx.Key : ctx.Key + "/";
        // The prefix is invalidated before re-seeding, so the emptiness check is not answered from
        // an earlier listing.
        _seeder.Invalidate(prefix);

        IReadOnlyList<InodeRecord> children;
        try
        {
            _seeder.SeedDirectoryAsync(prefix, CancellationToken.None).GetAwaiter().GetResult();
            children = _meta.ListChildrenAsync(prefix).GetAwaiter().GetResult();
        }
        catch (Exception ex)
        {
            // If the directory cannot be listed, the delete is refused rather than allowed on
            // unknown contents.
            _log?.LogWarning(ex, "DeleteDirectory('{Key}') -> enumerate failed", ctx.Key);
            return DokanResult.Error;
        }

        // Any child blocks deletion; an empty directory returns Success and the server DELETE
        // happens later in Cleanup.
        if (children.Count > 0)
        {
            return NtStatus.DirectoryNotEmpty;
        }

        return DokanResult.Success;
    }

    public NtStatus MoveFile(string oldName, string newName, bool replace, IDokanFileInfo info)
    {
        if (_opts.ReadOnly)
        {
            return DokanResult.AccessDenied;
        }

        // Both paths are converted to keys first; renaming to the same key returns Success without
        // any server call.
        var oldKey = _keys.ToRemoteKey(oldName);
        var newKey = _keys.ToRemoteKey(newName);
        if (string.Equals(oldKey, newKey, StringComparison.Ordinal))
        {
            return DokanResult.Success;
        }

        var source = ResolveOrFault(oldName);
        if (source is null)
        {
            return DokanResult.FileNotFound;
        }

        // Only files can be moved; renaming a directory is reported as not implemented.
        if (source.IsDirectory)
        {
            return DokanResult.NotImplemented;
        }

        var dest = ResolveOrFault(newName);
        if (dest is not null)
        {
            if (!replace)
            {
                return DokanResult.FileExists;
            }

            // Even with replace set, a file may not be moved over an existing directory.
            if (dest.IsDirectory)
            {
                return DokanResult.AccessDenied;
            }
        }

        try
        {
            // Server MOVE first, with overwrite matching replace; cache changes follow only if it
            // succeeds.
            _client.MoveAsync(oldKey, newKey, overwrite: replace).GetAwaiter().GetResult();

            // The new record keeps the size, etag, content type and user metadata of the source;
            // both timestamps become now, and CreationTimeUtc is not carried over.
            var moved = new InodeRecord
            {
                Key = newKey,
                ParentPrefix = _keys.ParentPrefixOf(newKey),
                Name = _keys.NameOf(newKey),
                IsDirectory = false,
                Size = source.Size,
                Etag = source.Etag,
                ContentType = source.ContentType,
                LastModifiedUtc = DateTime.UtcNow,
                LastSyncedUtc = DateTime.UtcNow,
                UserMetadata = source.UserMetadata
            };

            // The new key is cached and cleared from the negative cache, while the old key is
            // dropped and marked absent, so later lookups of the old path return null without a
            // PROPFIND.
            _meta.UpsertAsync(moved).GetAwaiter().GetResult();
            _meta.DeleteAsync(oldKey).GetAwaiter().GetResult();
            _meta.ClearNegativeAsync(newKey).GetAwaiter().GetResult();
            _meta.MarkNegativeAsync(oldKey).GetAwaiter().GetResult();

            // An open handle on the moved file is re-pointed, so its later Cleanup uploads to, or
            // deletes, the new key.
            var ctx = info.Context as FileContext;
            if (ctx is not null)
            {
                ctx.Key = newKey;
                ctx.Inode = moved;
            }

            return DokanResult.Success;
        }
        catch (Exception ex)
        {
            _log?.LogWarning(ex, "MoveFile('{From}' -> '{To}') failed", oldKey, newKey);
            return DokanResult.Error;
        }
    }

    // ------------------------------------------------------------------
    // Locking (not implemented)
    // ------------------------------------------------------------------

    public NtStatus LockFile(string fileName, long offset, long length, IDokanFileInfo info)
    {
        // Byte-range locking is not supported.
        return DokanResult.NotImplemented;
    }

    public NtStatus UnlockFile(string fileName, long offset, long length, IDokanFileInfo info)
    {
        return DokanResult.NotImplemented;
    }

    // ------------------------------------------------------------------
    // Security (not implemented)
    // ------------------------------------------------------------------

    public NtStatus GetFileSecurity(
        string fileName,
        out FileSystemSecurity security,
        AccessControlSections sections,
        IDokanFileInfo info)
    {
        // No security descriptor is produced; null is paired with NotImplemented.
        security = null!;
        return DokanResult.NotImplemented;
    }

    public NtStatus SetFileSecurity(
        string fileName,
        FileSystemSecurity security,
        AccessControlSections sections,
        IDokanFileInfo info)
    {
        return DokanResult.NotImplemented;
    }

    // ==================================================================
    // Helpers
    // ==================================================================

    private static bool IsWriteAccess(DokanNet.FileAccess access)
    {
        // Any of these bits counts as write access; e.g. ReadData alone is false, while ReadData
        // with WriteData, or GenericAll, is true. Delete is included, so a delete-only open also
        // triggers the read-only check and a write-lease attempt.
        const uint writeMask =
            (uint)DokanNet.FileAccess.WriteData |
            (uint)DokanNet.FileAccess.AppendData |
            (uint)DokanNet.FileAccess.Delete |
            (uint)DokanNet.FileAccess.GenericAll |
            (uint)DokanNet.FileAccess.GenericWrite;
        return (((uint)access) & writeMask) != 0;
    }

    /// <summary>
    /// Ensure the file-stream context has a scratch file open. When
    /// <paramref name="seedFromServer"/> is true and the file already exists on the server, we
    /// pull the current bytes into scratch so a partial overwrite preserves the unchanged
    /// tail of the file.
    /// </summary>
    private void EnsureScratchOpen(FileContext ctx, bool seedFromServer)
    {
        // Idempotent: once scratch is open, later writes reuse it and seeding happens at most once
        // per scratch stream.
        if (ctx.Scratch is not null)
        {
            return;
        }

        // Contexts without a reserved path get one here, so any handle that reaches this point can
        // stage content.
        if (string.IsNullOrEmpty(ctx.ScratchPath))
        {
            ctx.ScratchId = ScratchFiles.NewScratchId();
            ctx.ScratchPath = ScratchFiles.PathFor(_opts.CacheRoot, ctx.ScratchId);
        }

        // Opens the scratch file and, when asked, fills it from the server for this key, passing
        // the inode's size as the expected length (0 when unknown).
        ctx.Scratch = Foundation.WebDAV.Drive.Internal.WebDavScratchSeeder.OpenAndMaybeSeedAsync(
            ctx.ScratchPath,
            _client,
            ctx.Key,
            seedFromServer,
            ctx.Inode?.Size ?? 0L,
            CancellationToken.None).GetAwaiter().GetResult();
    }

    /// <summary>
    /// Resolve a Windows path to a <see cref="InodeRecord"/> - cache first, then a single
    /// PROPFIND. Returns null for truly absent paths.
    /// </summary>
    private InodeRecord? ResolveOrFault(string winPath)
    {
        var key = _keys.ToRemoteKey(winPath);
        // The root is never looked up: an empty key, or the root prefix without its trailing
        // slash, yields a synthetic directory record built fresh on each call.
        if (string.IsNullOrEmpty(key) || key == _opts.RootPrefix?.TrimEnd('/'))
        {
            return new InodeRecord
            {
                Key = key,
                IsDirectory = true,
                IsSyntheticPrefix = true,
                Name = string.Empty,
                LastModifiedUtc = DateTime.UtcNow
            };
        }

        // A cache hit answers without network traffic.
        var cached = _meta.TryGetAsync(key).GetAwaiter().GetResult();
        if (cached is not null)
        {
            return cached;
        }

        // A key recorded as absent is reported missing without contacting the server.
        if (_meta.IsNegativelyCachedAsync(key).GetAwaiter().GetResult())
        {
            return null;
        }

        // Seed the parent directory before the leaf PROPFIND, so a leaf that is already on the
        // server but not yet cached can be found by the next cache lookup.
        var parent = _keys.ParentPrefixOf(key);
        try
        {
            _seeder.SeedDirectoryAsync(parent, CancellationToken.None).GetAwaiter()
                .GetResult();
        }
        catch (Exception ex)
        {
            _log?.LogDebug(ex, "Parent seed failed for {Parent}", parent);
        }

        // Re-probe - the parent seed may have cached the leaf.
        var cachedLeaf = _meta.TryGetAsync(key).GetAwaiter().GetResult();
        if (cachedLeaf is not null)
        {
            return cachedLeaf;
        }

        // The leaf might be a collection cached under its trailing-slash key.
        var collectionForm = key + "/";
        var cachedCollection = _meta.TryGetAsync(collectionForm).GetAwaiter().GetResult();
        if (cachedCollection is not null)
        {
            return cachedCollection;
        }

        // Last resort is a single-entry seed for the key. A thrown error also yields null, so a
        // network failure reaches callers the same way as a missing path.
        try
        {
            return _seeder.SeedSingleAsync(key, CancellationToken.None).GetAwaiter().GetResult();
        }
        catch (Exception ex)
        {
            _log?.LogDebug(ex, "PROPFIND failed for {Key}", key);
            return null;
        }
    }

    private FileInformation ToFileInformation(InodeRecord inode)
    {
        // Only two attributes are derived: Directory or Normal, plus ReadOnly below.
        var attrs = inode.IsDirectory
            ? System.IO.FileAttributes.Directory
            : System.IO.FileAttributes.Normal;

        // On read-only mounts files, but not directories, carry the ReadOnly attribute.
        if (_opts.ReadOnly && !inode.IsDirectory)
        {
            attrs |= System.IO.FileAttributes.ReadOnly;
        }

        // Last access and last write both report the last-modified time; creation falls back to it
        // when no creation time is recorded.
        var now = inode.LastModifiedUtc;
        var created = inode.CreationTimeUtc ?? now;

        return new FileInformation
        {
            FileName = string.IsNullOrEmpty(inode.Name) ? string.Empty : inode.Name.TrimEnd('/'),
            Attributes = attrs,
            Length = inode.IsDirectory ? 0 : Math.Max(inode.Size, 0),
            CreationTime = created,
            LastAccessTime = now,
            LastWriteTime = now
        };
    }
}
