/*
 * Presents an S3 bucket, under an optional root prefix, as a Windows volume by implementing the
 * Dokan callbacks. Each Windows path is mapped to an object key by KeyMapper. Lookups go first to
 * the metadata cache, then to the bucket seeder, which lists the parent prefix or checks one key.
 * CreateFile puts a FileContext in info.Context holding the inode, the etag seen at open, the
 * scratch-file path and the lease ids. Reads, writes and size changes work on that context;
 * Cleanup uploads dirty scratch data through write-back or carries out delete-on-close, and
 * CloseFile releases the open registration and disposes the context. Dokan callbacks are
 * synchronous, so every async dependency is blocked on with GetAwaiter().GetResult().
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Threading;
using DokanNet;
using Foundation.RemoteDrive.Cache;
using Foundation.RemoteDrive.FileHandles;
using Foundation.RemoteDrive.Internal;
using Foundation.RemoteDrive.Locking;
using Foundation.S3.Drive.Cache;
using Foundation.S3.Drive.SoftDelete;
using Foundation.S3.Drive.WriteBack;
using Microsoft.Extensions.Logging;
using FileAccess = DokanNet.FileAccess;


namespace Foundation.S3.Drive;

/// <summary>
/// Dokan operation surface for S3.Drive. Translates user file-IO into
/// S3 SDK calls.
///
/// - Reads / writes / metadata queries / directory enumeration.
/// - Writes are staged in a local scratch file.
/// - Dirty scratch files are handed to the write-back queue on close.
/// </summary>
public sealed class S3DokanOperations : IDokanOperations
{
    // Top-level system folders that are never served from the bucket.
    private static readonly HashSet<string> _blockedRootSegments =
        new(StringComparer.OrdinalIgnoreCase)
        { "$RECYCLE.BIN", "RECYCLER", "System Volume Information" };

    /// <summary>
    /// Supplies the bucket, mount id, cache root, root prefix, read-only flag and sync-on-close
    /// choice used throughout.
    /// </summary>
    private readonly S3DriveOptions                   _opts;
    private readonly S3Client                         _s3;
    private readonly IMetadataCache                   _meta;
    private readonly IChunkCache                      _chunks;
    private readonly ILockManager                     _locks;
    private readonly BucketSeeder                     _seeder;
    private readonly WriteBackQueue                   _writeBack;
    private readonly SoftDeleteService                _softDelete;
    private readonly KeyMapper                        _keys;
    private readonly ILogger<S3DokanOperations>       _log;

    public S3DokanOperations(
        S3DriveOptions opts,
        S3Client s3,
        IMetadataCache meta,
        IChunkCache chunks,
        ILockManager locks,
        BucketSeeder seeder,
        WriteBackQueue writeBack,
        SoftDeleteService softDelete,
        ILogger<S3DokanOperations> log)
    {
        // Every dependency except the logger is required. The logger may be null, which is why
        // every log call uses the null-conditional operator.
        _opts       = opts       ?? throw new ArgumentNullException(nameof(opts));
        _s3         = s3         ?? throw new ArgumentNullException(nameof(s3));
        _meta       = meta       ?? throw new ArgumentNullException(nameof(meta));
        _chunks     = chunks     ?? throw new ArgumentNullException(nameof(chunks));
        _locks      = locks      ?? throw new ArgumentNullException(nameof(locks));
        _seeder     = seeder     ?? throw new ArgumentNullException(nameof(seeder));
        _writeBack  = writeBack  ?? throw new ArgumentNullException(nameof(writeBack));
        _softDelete = softDelete ?? throw new ArgumentNullException(nameof(softDelete));
        // Built from RootPrefix, so every Windows path is translated relative to the same prefix
        // for the life of this instance.
        _keys       = new KeyMapper(_opts.RootPrefix);
        _log        = log;
    }

    // Returns true when the first segment of the path is one of the
    // blocked top-level system folders, so the request never reaches
    // the metadata cache or S3.
    private static bool IsBlockedSystemPath(string? fileName)
    {
        if (string.IsNullOrEmpty(fileName)) return false;

        string s = fileName.TrimStart('\\');
        if (s.Length == 0) return false;

        // Example: "\\$Recycle.Bin\\S-1-5" is trimmed to "$Recycle.Bin\\S-1-5", its root segment
        // "$Recycle.Bin" matches case-insensitively, and the method returns true. A bare "\\"
        // trims to empty and returns false.
        int sep = s.IndexOf('\\');
        string root = sep < 0 ? s : s.Substring(0, sep);
        return _blockedRootSegments.Contains(root);
    }

    // ---------------------------------------------------------------------
    //  Mount / unmount / volume info
    // ---------------------------------------------------------------------

    public NtStatus Mounted(string? mountPoint, IDokanFileInfo info)
    {
        // Mount and unmount only log. No cache or queue state is touched.
        _log?.LogInformation("Dokan mounted at {MountPoint}", mountPoint);
        return DokanResult.Success;
    }

    public NtStatus Unmounted(IDokanFileInfo info)
    {
        _log?.LogInformation("Dokan unmounted");
        return DokanResult.Success;
    }

    public NtStatus GetVolumeInformation(
        out string? volumeLabel,
        out FileSystemFeatures features,
        out string? fileSystemName,
        out uint maximumComponentLength,
        IDokanFileInfo info)
    {
        // Falls back to a fixed label when no label is configured. Case-preserving names are
        // advertised, but not case sensitivity.
        volumeLabel =  _opts.VolumeLabel ?? "S3 Drive";
        features    =  FileSystemFeatures.CasePreservedNames
                    |  FileSystemFeatures.UnicodeOnDisk;
        // Marks the whole volume read-only so Windows can refuse writes before they reach
        // WriteFile.
        if (_opts.ReadOnly) features |= FileSystemFeatures.ReadOnlyVolume;
        fileSystemName = "Foundation.S3";
        maximumComponentLength = 255;
        return DokanResult.Success;
    }

    public NtStatus GetDiskFreeSpace(
        out long freeBytesAvailable,
        out long totalNumberOfBytes,
        out long totalNumberOfFreeBytes,
        IDokanFileInfo info)
    {
        // Capacity is a fixed constant (2^62 − 1 bytes), not derived from the bucket. A read-only
        // mount reports zero free bytes, so copies into it fail up front.
        totalNumberOfBytes = 0x3FFFFFFFFFFFFFFFL;
        totalNumberOfFreeBytes = _opts.ReadOnly ? 0 : 0x3FFFFFFFFFFFFFFFL;
        freeBytesAvailable = totalNumberOfFreeBytes;
        return DokanResult.Success;
    }

    // ---------------------------------------------------------------------
    //  Create / open / close
    // ---------------------------------------------------------------------

    public NtStatus CreateFile(
        string? fileName,
        FileAccess access,
        FileShare share,
        FileMode mode,
        System.IO.FileOptions options,
        System.IO.FileAttributes attributes,
        IDokanFileInfo info)
    {
        // Blocked system folders are reported as missing before any key mapping, cache lookup or
        // S3 request.
        if (IsBlockedSystemPath(fileName)) return NtStatus.ObjectNameNotFound;

        string winPath = fileName!;
        string key = _keys.ToRemoteKey(winPath);

        // The Delete bit counts as write access, so an open meant only for deletion is refused on
        // a read-only mount and also takes a write lease.
        bool write = IsWriteAccess(access);
        string mid = _opts.MountId;

        // Returns a synthetic inode for the volume root, a cached or freshly seeded inode, or null
        // when the path does not exist.
        InodeRecord? existing = ResolveOrFault(winPath);
        // The directory hint comes either from Dokan's flag or from the Directory bit in the
        // requested attributes.
        bool dirHint = info.IsDirectory || (attributes & System.IO.FileAttributes.Directory) != 0;

        // Dokan does not always flag directory opens, so the resolved remote
        // type is also treated as authoritative.
        if (dirHint || (existing is not null && existing.IsDirectory))
        {
            // A missing directory is created only for CreateNew, Create or OpenOrCreate. Other
            // dispositions get ObjectPathNotFound.
            if (existing is null)
            {
                if (mode == FileMode.CreateNew || mode == FileMode.Create || mode == FileMode.OpenOrCreate)
                    return CreateDirectoryInternal(winPath, access, info);
                _log?.LogInformation("CreateFile dir({FileName}) -> NOT_FOUND", fileName);
                return NtStatus.ObjectPathNotFound;
            }
            // Reached when the caller asked for a directory but the path resolved to a file.
            if (!existing.IsDirectory) return NtStatus.NotADirectory;
            if (mode == FileMode.CreateNew) return NtStatus.ObjectNameCollision;

            info.IsDirectory = true;
            // Every directory open is registered with the lock manager. The returned lease id is
            // kept in the context so CloseFile can release it.
            string dirLeaseId = _locks.RegisterOpenAsync(existing.Key, (uint)(int)access, 0, mid).GetAwaiter().GetResult().LeaseId;
            // A directory context never gets a scratch path, so Cleanup finds no dirty data for
            // it.
            info.Context = new FileContext
            {
                Inode         = existing,
                Key           = existing.Key,
                IsDirectory   = true,
                OpenEtag      = existing.Etag,
                GrantedAccess = (uint)(int)access,
                Size          = existing.Size,
                LeaseId       = dirLeaseId,
            };
            _log?.LogInformation("CreateFile dir({FileName}) -> SUCCESS key='{Key}'", fileName, existing.Key);
            return NtStatus.Success;
        }

        // For a missing file, only the create dispositions proceed. Open and Truncate on a
        // nonexistent path return ObjectNameNotFound.
        if (existing is null)
        {
            if (mode == FileMode.CreateNew || mode == FileMode.Create || mode == FileMode.OpenOrCreate)
            {
                if (_opts.ReadOnly)
                {
                    _log?.LogInformation("CreateFile({FileName}) -> ACCESS_DENIED (read-only)", fileName);
                    return NtStatus.AccessDenied;
                }
                // On a writable mount the new file is recorded in the cache now, and its object is
                // uploaded later by Cleanup.
                return CreateNewFileInternal(winPath, key, access, options, info);
            }
            // Open of a nonexistent path without a create disposition.
            _log?.LogInformation("CreateFile({FileName}) mode={Mode} -> NOT_FOUND", fileName, mode);
            return NtStatus.ObjectNameNotFound;
        }

        // CreateNew must fail when the object already exists. Create and OpenOrCreate fall through
        // and open it.
        if (mode == FileMode.CreateNew)
        {
            _log?.LogInformation("CreateFile({FileName}) CreateNew -> ALREADY_EXISTS", fileName);
            return NtStatus.ObjectNameCollision;
        }

        // Read-only mounts still allow opens that request only read-type access.
        if (write && _opts.ReadOnly)
        {
            _log?.LogInformation("CreateFile({FileName}) write on read-only -> ACCESS_DENIED", fileName);
            return NtStatus.AccessDenied;
        }

        // The open registration is always taken. The write lease is requested only for write
        // access, and a failure to acquire it is logged while the open still succeeds without one.
        string leaseRegId = _locks.RegisterOpenAsync(existing.Key, (uint)(int)access, 0, mid).GetAwaiter().GetResult().LeaseId;
        string? writeLeaseId = null;
        if (write && !_opts.ReadOnly)
        {
            // A null lease result leaves writeLeaseId null, and Cleanup then has nothing to
            // release.
            try { writeLeaseId = _locks.AcquireWriteLeaseAsync(existing.Key, mid, 300, CancellationToken.None).GetAwaiter().GetResult()?.LeaseId; }
            catch (Exception ex) { _log?.LogDebug(ex, "CreateFile write-lease acquire failed for {Key}", existing.Key); }
        }

        var ctx = new FileContext
        {
            Inode        = existing,
            Key          = existing.Key,
            IsDirectory  = false,
            OpenEtag     = existing.Etag,
            GrantedAccess = (uint)(int)access,
            Size          = existing.Size,
            LeaseId       = leaseRegId,
            WriteLeaseId  = writeLeaseId,
        };
        // On a writable mount every file open gets a scratch path, even a read-only-access open.
        // Only the path is chosen here; the file itself is opened later through OpenScratchStream
        // on the first write or size change.
        if (!_opts.ReadOnly)
        {
            ctx.ScratchId   = ScratchFiles.NewScratchId();
            ctx.ScratchPath = ScratchFiles.PathFor(_opts.CacheRoot, ctx.ScratchId);
        }
        info.Context = ctx;

        // Truncate and Create on an existing object cut the scratch to zero without copying the
        // remote content, and mark the handle dirty. Cleanup then uploads an empty object in place
        // of the old one.
        if (mode == FileMode.Truncate || mode == FileMode.Create)
        {
            try
            {
                ctx.SetScratchLength(() => OpenScratchStream(ctx, seedFromS3: false), 0);
                existing.Size  = 0;
                ctx.Dirty      = true;
            }
            catch (Exception ex)
            {
                _log?.LogWarning(ex, "CreateFile truncate failed for {Key}", existing.Key);
                // On failure the steps are undone in reverse order: the write lease, then the open
                // registration, then the context. Clearing info.Context leaves CloseFile nothing
                // further to release.
                if (!string.IsNullOrEmpty(writeLeaseId))
                {
                    try { _locks.ReleaseWriteLeaseAsync(writeLeaseId!, mid).GetAwaiter().GetResult(); } catch { }
                }
                try { _locks.ReleaseOpenAsync(leaseRegId).GetAwaiter().GetResult(); } catch { }
                ctx.Dispose();
                info.Context = null;
                return NtStatus.Error;
            }
        }

        _log?.LogInformation("CreateFile({FileName}) mode={Mode} access={Access} -> SUCCESS key='{Key}' size={Size}",
            fileName, mode, access, existing.Key, existing.Size);
        return NtStatus.Success;
    }

    /// <summary>
    /// Creates the cache entry for a file that has no object yet. The entry is written before any
    /// upload so later lookups and listings on this mount see the file immediately.
    /// </summary>
    private NtStatus CreateNewFileInternal(
        string winPath, string key, FileAccess access, System.IO.FileOptions options, IDokanFileInfo info)
    {
        string parent = _keys.ParentPrefixOf(key);
        string name   = _keys.NameOf(key);
        var now       = DateTime.UtcNow;

        // Because Etag is empty, WriteFile and SetEndOfFile never try to seed this file's scratch
        // from S3.
        var rec = new InodeRecord
        {
            Key              = key,
            ParentPrefix     = parent,
            Name             = name,
            IsDirectory      = false,
            Size             = 0,
            Etag             = string.Empty,   // empty = not yet uploaded
            ContentType      = null,
            LastModifiedUtc  = now,
            LastSyncedUtc    = now,
            CreationTimeUtc  = now,
            Dirty            = true,           // will upload on close
        };
        _meta.UpsertAsync(rec).GetAwaiter().GetResult();
        // Removes any earlier not-found marker. Without this step, ResolveOrFault would keep
        // returning null for the key.
        _meta.ClearNegativeAsync(key).GetAwaiter().GetResult();

        string scratchId   = ScratchFiles.NewScratchId();
        string scratchPath = ScratchFiles.PathFor(_opts.CacheRoot, scratchId);
        string mid         = _opts.MountId;
        FileLock? writeLease = null;
        // In this path the write lease is requested before the open registration, and its failure
        // is tolerated just as it is for existing files.
        try { writeLease = _locks.AcquireWriteLeaseAsync(key, mid, 300, CancellationToken.None).GetAwaiter().GetResult(); }
        catch (Exception ex) { _log?.LogDebug(ex, "CreateFile new write-lease acquire failed for {Key}", key); }
        string leaseRegId = _locks.RegisterOpenAsync(key, (uint)(int)access, 0, mid).GetAwaiter().GetResult().LeaseId;

        // The context starts dirty. A file that is created and closed without any write still gets
        // an empty scratch in Cleanup and is uploaded as a zero-byte object.
        var ctx = new FileContext
        {
            Inode         = rec,
            Key           = key,
            IsDirectory   = false,
            OpenEtag      = string.Empty,
            GrantedAccess = (uint)(int)access,
            Size          = 0,
            Dirty         = true,
            ScratchId     = scratchId,
            ScratchPath   = scratchPath,
            LeaseId       = leaseRegId,
            WriteLeaseId  = writeLease?.LeaseId,
        };
        info.Context = ctx;
        _log?.LogInformation("CreateFile({FileName}) NEW -> SUCCESS key='{Key}' options={Options} deleteOnClose={DOC} access={Access}",
            winPath, key, options, info.DeletePending, access);

        return NtStatus.Success;
    }

    /// <summary>
    /// Creates the folder marker in S3 right away, unlike files, and then records the directory in
    /// the cache.
    /// </summary>
    private NtStatus CreateDirectoryInternal(string winPath, FileAccess access, IDokanFileInfo info)
    {
        if (_opts.ReadOnly) return NtStatus.AccessDenied;

        // The directory inode and its S3 folder marker are both stored under
        // the folder key with a trailing '/'.
        string bareKey = _keys.ToRemoteKey(winPath);
        // An empty key is the volume root, which always exists, so creating it reports a name
        // collision.
        if (string.IsNullOrEmpty(bareKey)) return NtStatus.ObjectNameCollision;
        // Example: a bare key "a/b" becomes "a/b/"; a key that already ends in '/' is kept as is.
        string dirKey = bareKey.EndsWith('/') ? bareKey : bareKey + '/';

        try
        {
            // A zero-byte object with content type application/x-directory serves as the marker.
            // If the PUT fails, Error is returned and the cache is left unchanged.
            _s3.PutObjectAsync(_opts.Bucket, dirKey,
                System.Array.Empty<byte>(), "application/x-directory",
                null, CancellationToken.None).GetAwaiter().GetResult();
        }
        catch (Exception ex)
        {
            _log?.LogWarning(ex, "CreateDirectory({FileName}) marker PUT failed", winPath);
            return NtStatus.Error;
        }

        var now = DateTime.UtcNow;
        // Parent and name are computed without the trailing slash so that the leaf name is the
        // folder's own name.
        string parentPrefix = _keys.ParentPrefixOf(dirKey.TrimEnd('/'));
        string leafName     = _keys.NameOf(dirKey.TrimEnd('/'));
        var rec = new InodeRecord
        {
            Key             = dirKey,
            ParentPrefix    = parentPrefix,
            Name            = leafName,
            IsDirectory     = true,
            IsSyntheticPrefix = false,
            Size            = 0,
            Etag            = string.Empty,
            ContentType     = "application/x-directory",
            LastModifiedUtc = now,
            LastSyncedUtc   = now,
            CreationTimeUtc = now,
        };
        _meta.UpsertAsync(rec).GetAwaiter().GetResult();
        // Not-found markers are cleared for both the slashed and bare forms of the key, because
        // ResolveOrFault looks up both forms.
        _meta.ClearNegativeAsync(dirKey).GetAwaiter().GetResult();
        _meta.ClearNegativeAsync(bareKey).GetAwaiter().GetResult();

        string mid = _opts.MountId;
        string leaseRegId = _locks.RegisterOpenAsync(dirKey, (uint)(int)access, 0, mid).GetAwaiter().GetResult().LeaseId;

        var ctx = new FileContext
        {
            Inode         = rec,
            Key           = dirKey,
            IsDirectory   = true,
            OpenEtag      = string.Empty,
            GrantedAccess = (uint)(int)access,
            Size          = 0,
            LeaseId       = leaseRegId,
        };
        // Setting IsDirectory tells Dokan that the handle refers to a directory even when the
        // caller did not say so.
        info.Context = ctx;
        info.IsDirectory = true;
        _log?.LogInformation("CreateDirectory({FileName}) -> SUCCESS markerKey='{Key}'", winPath, dirKey);
        return NtStatus.Success;
    }

    /// <summary>
    /// Runs before CloseFile when a handle is cleaned up. There are three outcomes: delete the
    /// object, upload dirty scratch through write-back, or just release the write lease. The open
    /// registration is always left for CloseFile.
    /// </summary>
    public void Cleanup(string? fileName, IDokanFileInfo info)
    {
        var ctx = info.Context as FileContext;
        string? key = ctx?.Key;
        bool del = info.DeletePending;
        long sz = ctx?.Size ?? 0;
        // Used only for the log line. Later checks test File.Exists again.
        bool hasScratch = ctx?.ScratchPath is { Length: > 0 } sp && File.Exists(sp);
        _log?.LogInformation("Cleanup({FileName}) key='{Key}' dirty={Dirty} delete={Delete} size={Size} scratchExists={Scratch}",
            fileName, key, ctx?.Dirty ?? false, del, sz, hasScratch);

        // A dirty handle that still carries delete-on-close is preserved via
        // write-back instead of being deleted.
        if (del && ctx is not null && ctx.Dirty && !_opts.ReadOnly)
        {
            // Nothing is deleted in this branch. Control falls through to the write-back path
            // below, so the dirty data is uploaded and the pending delete is ignored.
            _log?.LogWarning(
                "Cleanup({FileName}) delete-on-close STILL set on a dirty handle ({Size} bytes, key='{Key}') — " +
                "Explorer's disposition cancel was not delivered by the driver; preserving via write-back instead of deleting. " +
                "If this fires for ordinary copies, the installed Dokan driver isn't forwarding the FileDispositionInformation cancel.",
                fileName, sz, key);
        }
        else if (del && ctx is not null && !_opts.ReadOnly)
        {
            // The scratch stream is closed before its file is deleted, and Dirty is cleared, so
            // nothing from this handle reaches write-back.
            ctx.CloseScratch();
            ctx.Dirty = false;
            if (!string.IsNullOrEmpty(ctx.ScratchPath))
                try { File.Delete(ctx.ScratchPath); } catch { }
            try
            {
                // With soft delete enabled the object is moved to the trash; otherwise it is
                // deleted from the bucket outright.
                if (_softDelete.IsEnabled)
                {
                    _softDelete.MoveToTrashAsync(ctx.Key).GetAwaiter().GetResult();
                    _log?.LogInformation("Cleanup delete-on-close: soft-deleted '{Key}' (recycle bin).", ctx.Key);
                }
                else
                {
                    _s3.DeleteObjectAsync(_opts.Bucket, ctx.Key).GetAwaiter().GetResult();
                    _log?.LogInformation("Cleanup delete-on-close: deleted '{Key}' from S3", ctx.Key);
                }
                // These cache steps run only if the remote step succeeded. Deleting the entry and
                // marking the key negative makes later lookups report not-found without another S3
                // request.
                _meta.DeleteAsync(ctx.Key).GetAwaiter().GetResult();
                _meta.MarkNegativeAsync(ctx.Key).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                _log?.LogWarning(ex, "Cleanup delete-on-close failed for {Key}", ctx.Key);
            }
            // The write lease is released even when the delete failed. The open registration stays
            // for CloseFile.
            if (!string.IsNullOrEmpty(ctx.WriteLeaseId))
            {
                try { _locks.ReleaseWriteLeaseAsync(ctx.WriteLeaseId!, _opts.MountId).GetAwaiter().GetResult(); } catch { }
                ctx.WriteLeaseId = null;
            }
            // Returning here keeps a deleted handle out of the write-back path.
            return;
        }

        // A dirty handle that never wrote (for example a new empty file) gets an empty scratch
        // here, so its object is still uploaded.
        if (ctx is not null && ctx.Dirty && !string.IsNullOrEmpty(ctx.ScratchPath) && !File.Exists(ctx.ScratchPath!))
        {
            // Example: a new file that is opened and closed with no writes is dirty, has a scratch
            // path and has no scratch file. A zero-length scratch is created here so the check
            // below passes and an empty object is uploaded.
            try { ctx.SetScratchLength(() => OpenScratchStream(ctx, seedFromS3: false), 0); }
            catch (Exception ex) { _log?.LogWarning(ex, "Cleanup empty scratch create failed for {Key}", key); }
        }

        // Clean handles, read-only mounts (which have no scratch path) and handles whose scratch
        // could not be created all end here.
        if (ctx is null || !ctx.Dirty || string.IsNullOrEmpty(ctx.ScratchPath) || !File.Exists(ctx.ScratchPath!))
        {
            // No dirty data to preserve — just release any lingering write-lease.
            if (ctx is not null && !string.IsNullOrEmpty(ctx.WriteLeaseId))
            {
                try { _locks.ReleaseWriteLeaseAsync(ctx.WriteLeaseId!, _opts.MountId).GetAwaiter().GetResult(); } catch { }
                ctx.WriteLeaseId = null;
            }
            return;
        }

        // The scratch stream is closed first so that all written data is on disk before the path
        // is handed to write-back.
        ctx.CloseScratch();
        // The record carries the scratch path, the handle's size, and the etag seen when the
        // handle was opened.
        var dirty = new DirtyWriteRecord
        {
            Key          = ctx.Key,
            ScratchPath  = ctx.ScratchPath!,
            OpenEtag     = ctx.OpenEtag,
            Size         = ctx.Size,
            EnqueuedUtc  = DateTime.UtcNow,
        };

        try
        {
            // With sync-on-close, the record is stored in the metadata queue and flushed
            // immediately, and Dirty is cleared only if the flush returns. Otherwise the record is
            // queued for background upload. In both cases errors are only logged, because Cleanup
            // cannot return a status.
            if (_opts.SyncOnClose)
            {
                _meta.EnqueueDirtyAsync(dirty).GetAwaiter().GetResult();
                _writeBack.FlushOneAsync(dirty, CancellationToken.None).GetAwaiter().GetResult();
                ctx.Dirty = false;
            }
            else
            {
                _writeBack.EnqueueAsync(dirty, CancellationToken.None).GetAwaiter().GetResult();
            }
        }
        catch (Exception ex)
        {
            _log?.LogWarning(ex, "Cleanup write-back failed for {Key}", key);
        }

        // The write lease is released after the hand-off, whether or not write-back succeeded.
        if (!string.IsNullOrEmpty(ctx.WriteLeaseId))
        {
            try { _locks.ReleaseWriteLeaseAsync(ctx.WriteLeaseId!, _opts.MountId).GetAwaiter().GetResult(); }
            catch (Exception ex) { _log?.LogDebug(ex, "Release write lease failed for {Key}", key); }
            ctx.WriteLeaseId = null;
        }
    }

    /// <summary>
    /// Releases the open registration taken in CreateFile and disposes the context. Clearing
    /// info.Context means a repeated call finds nothing left to release.
    /// </summary>
    public void CloseFile(string? fileName, IDokanFileInfo info)
    {
        var ctx = info.Context as FileContext;
        string? key = ctx?.Key;

        _log?.LogInformation("CloseFile key='{Key}'", key);
        if (ctx is not null && !string.IsNullOrEmpty(ctx.LeaseId))
        {
            try { _locks.ReleaseOpenAsync(ctx.LeaseId!).GetAwaiter().GetResult(); }
            catch (Exception ex) { _log?.LogDebug(ex, "Release open registration failed for {Key}", key); }
        }
        ctx?.Dispose();
        info.Context = null;
    }

    // ---------------------------------------------------------------------
    //  Read / write
    // ---------------------------------------------------------------------

    public NtStatus ReadFile(
        string? fileName, byte[] buffer, out int bytesRead,
        long offset, IDokanFileInfo info)
    {
        // Returns InvalidParameter when there is no context, which happens for example after a
        // failed truncate in CreateFile.
        bytesRead = 0;

        var ctx = info.Context as FileContext;
        if (ctx is null) {
                    _log?.LogWarning("ReadFile({FileName}) no context", fileName);
                return NtStatus.InvalidParameter;
        }
        if (ctx.IsDirectory) return NtStatus.AccessDenied;

        // A read at or past the end of the file succeeds with zero bytes, which signals end of
        // file.
        if (offset >= ctx.Size) { bytesRead = 0; return NtStatus.Success; }

        // Example: with Size 10000, offset 8192 and a 4096-byte buffer, toCopy = min(4096, 1808) =
        // 1808.
        int toCopy = (int)Math.Min((long)buffer.Length, ctx.Size - offset);
        if (toCopy <= 0) return NtStatus.Success;

        try
        {
            // Scratch read path (dirty or open-for-write).
            if (ctx.Dirty && ctx.Scratch is not null)
            {
                // A dirty handle with an open scratch stream reads its own unsaved data rather
                // than the remote object.
                bytesRead = ctx.ReadScratch(offset, toCopy, buffer);
                return NtStatus.Success;
            }

            // The buffer is pinned so the chunk cache can write into it through a raw address. The
            // pin is freed in finally, even when the read throws.
            var pin = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                // Chunks are requested by key and the etag seen at open, so a handle keeps reading
                // the version it opened.
                int r = _chunks.ReadAsync(ctx.Key, ctx.OpenEtag, offset, toCopy, pin.AddrOfPinnedObject())
                               .GetAwaiter().GetResult();
                bytesRead = r;
                return NtStatus.Success;
            }
            finally
            {
                pin.Free();
            }
        }
        catch (OfflineException)
        {
            // A read that cannot be served while offline is reported as a network error rather
            // than a generic failure.
            _log?.LogInformation("ReadFile('{Key}') offset={Offset} -> offline cache miss", ctx.Key, offset);
            // STATUS_NETWORK_UNREACHABLE
            return unchecked((NtStatus)(int)0xC000023C);
        }
        catch (Exception ex)
        {
            _log?.LogWarning(ex, "ReadFile('{Key}') offset={Offset} -> error", ctx.Key, offset);
            return NtStatus.Error;
        }
    }

    public NtStatus WriteFile(
        string? fileName, byte[] buffer, out int bytesWritten,
        long offset, IDokanFileInfo info)
    {
        // On read-only mounts writes are refused before the context is examined.
        bytesWritten = 0;
        if (_opts.ReadOnly) return NtStatus.AccessDenied;

        var ctx = info.Context as FileContext;
        if (ctx is null) return NtStatus.InvalidParameter;
        if (ctx.IsDirectory) return NtStatus.AccessDenied;

        try
        {
            // Used only to log the first write after the handle became dirty.
            bool firstDirtyWrite = !ctx.Dirty;
            // Seed the scratch with the remote object's current content on the
            // first write, so a partial write doesn't replace the whole object.
            bool seedFromS3 = !string.IsNullOrEmpty(ctx.OpenEtag) && ctx.Inode!.Size > 0;
            // The reported byte count is always the full buffer length.
            int writeLen = buffer.Length;
            // WriteScratch opens the scratch through the factory only when needed. Example: for an
            // existing 5 MB object with a non-empty open etag, seedFromS3 is true and the current
            // content is copied in first. For a new file, or an existing zero-byte object, nothing
            // is fetched.
            long newLen = ctx.WriteScratch(
                () => OpenScratchStream(ctx, seedFromS3),
                offset, info.WriteToEndOfFile, buffer, buffer.Length);
            // The inode size follows the scratch length that WriteScratch returns, and
            // GetFileInformation and ReadFile rely on that size.
            ctx.Inode!.Size = newLen;
            ctx.Inode.LastModifiedUtc = DateTime.UtcNow;
            ctx.Dirty = true;
            bytesWritten = writeLen;

if (firstDirtyWrite)
                    _log?.LogInformation("WriteFile('{Key}') first chunk offset={Offset} len={Len}", ctx.Key, offset, writeLen);
                return NtStatus.Success;
        }
        catch (Exception ex)
        {
            _log?.LogWarning(ex, "WriteFile('{Key}') offset={Offset} -> error", ctx!.Key, offset);
            return NtStatus.Error;
        }
    }

    /// <summary>
    /// Only the local scratch stream is flushed. Nothing is uploaded until Cleanup hands the
    /// scratch to write-back.
    /// </summary>
    public NtStatus FlushFileBuffers(string? fileName, IDokanFileInfo info)
    {
        var ctx = info.Context as FileContext;
        ctx?.FlushScratch();
        _log?.LogInformation("FlushFileBuffers({FileName}) key='{Key}' -> SUCCESS", fileName, ctx?.Key);
        return NtStatus.Success;
    }

    public NtStatus GetFileInformation(
        string? fileName, out FileInformation fileInfo, IDokanFileInfo info)
    {
        fileInfo = default;
        if (IsBlockedSystemPath(fileName)) return NtStatus.ObjectNameNotFound;

        var ctx = info.Context as FileContext;
        // An open handle's own inode is preferred, so sizes and times changed on this handle are
        // reported before they are uploaded.
        var inode = ctx?.Inode ?? ResolveOrFault(fileName!);

        if (inode is null) return NtStatus.ObjectNameNotFound;
        fileInfo = ToFileInformation(inode);
        return NtStatus.Success;
    }

    // ---------------------------------------------------------------------
    //  Enumeration
    // ---------------------------------------------------------------------

    public NtStatus FindFiles(
        string? fileName,
        out IList<FileInformation> files,
        IDokanFileInfo info)
    {
        // Listing is allowed only on a handle opened as a directory.
        files = Array.Empty<FileInformation>();

        var ctx = info.Context as FileContext;
        if (ctx is null || !ctx.IsDirectory) return NtStatus.NotADirectory;

        // The root inode's key is empty, so the listing uses the configured root prefix. Example:
        // "\\data\\" normalizes to "data/"; any other directory key gets a trailing '/'.
        string prefix = ctx.Key.Length == 0
            ? NormalizeRootPrefix(_opts.RootPrefix)
            : (ctx.Key.EndsWith('/') ? ctx.Key : ctx.Key + '/');

        try
        {
            // If seeding fails, the listing still proceeds with whatever the cache already holds.
            _seeder.SeedDirectoryAsync(prefix).GetAwaiter().GetResult();
        }
        catch (Exception ex)
        {
            _log?.LogWarning(ex, "FindFiles seed failed for {Prefix}", prefix);
        }

        var snap = _meta.ListChildrenAsync(prefix).GetAwaiter().GetResult();
        var list = new List<FileInformation>(snap.Count);
        foreach (var i in snap)
        {
            var info2 = ToFileInformation(i);
            // Folder-marker names lose their trailing '/'. The blocked-name filter is applied at
            // every directory level, not only at the root.
            info2.FileName = i.Name.TrimEnd('/');
            if (_blockedRootSegments.Contains(info2.FileName)) continue;
            list.Add(info2);
        }
        files = list;
        _log?.LogInformation("FindFiles(prefix='{Prefix}') -> {Count} entries", prefix, list.Count);
        return NtStatus.Success;
    }

    public NtStatus FindFilesWithPattern(
        string? fileName, string? searchPattern,
        out IList<FileInformation> files,
        IDokanFileInfo info)
    {
        files = Array.Empty<FileInformation>();
        // Returning NotImplemented makes DokanNet call FindFiles and apply the search pattern
        // itself.
        return NtStatus.NotImplemented;
    }

    public NtStatus FindStreams(
        string? fileName, out IList<FileInformation> streams, IDokanFileInfo info)
    {
        streams = Array.Empty<FileInformation>();
        // No alternate data streams are reported for any file.
        return NtStatus.NotImplemented;
    }

    // ---------------------------------------------------------------------
    //  Attributes / times / size / delete / move
    // ---------------------------------------------------------------------

    public NtStatus SetFileAttributes(
        string? fileName, System.IO.FileAttributes attributes, IDokanFileInfo info)
    {
        // S3 has no POSIX mode bits. Accept silently; attributes are
        // recomputed from the inode on every query.
        _log?.LogInformation("SetFileAttributes({FileName}) attributes={Attributes} -> SUCCESS", fileName, attributes);
        // No state changes, so attributes set by a caller do not survive the next query.
        return NtStatus.Success;
    }

    public NtStatus SetFileTime(
        string? fileName,
        DateTime? creationTime,
        DateTime? lastAccessTime,
        DateTime? lastWriteTime,
        IDokanFileInfo info)
    {
        // Only creation and write times are applied; lastAccessTime is ignored.
        if (_opts.ReadOnly) return NtStatus.AccessDenied;

        var ctx = info.Context as FileContext;
        if (ctx?.Inode is null) return NtStatus.InvalidParameter;

        // S3 doesn't let us write arbitrary times; the new times are only
        // kept on the cached inode.
        if (creationTime.HasValue)
            ctx.Inode.CreationTimeUtc = creationTime.Value.ToUniversalTime();
        // These assignments change the inode object held by the context. Neither the cache nor S3
        // is updated here.
        if (lastWriteTime.HasValue)
            ctx.Inode.LastModifiedUtc = lastWriteTime.Value.ToUniversalTime();
        _log?.LogInformation("SetFileTime({FileName}) create={Create} write={Write} -> SUCCESS", fileName, creationTime, lastWriteTime);
        return NtStatus.Success;
    }

    /// <summary>
    /// Both extending and shrinking the file go through the scratch. Example: truncating an
    /// existing 4 KB object to 1 KB first copies the object into the scratch and then cuts it to 1
    /// KB. For a new file nothing is fetched.
    /// </summary>
    public NtStatus SetEndOfFile(string? fileName, long length, IDokanFileInfo info)
    {
        if (_opts.ReadOnly) return NtStatus.AccessDenied;

        var ctx = info.Context as FileContext;
        if (ctx is null || ctx.IsDirectory) return NtStatus.InvalidParameter;

        try
        {
            bool seedFromS3 = !string.IsNullOrEmpty(ctx.OpenEtag) && ctx.Inode!.Size > 0;
            ctx.SetScratchLength(() => OpenScratchStream(ctx, seedFromS3), length);
            // The inode size is set to the requested length so that reads and queries match the
            // scratch.
            ctx.Inode!.Size = length;
            ctx.Inode.LastModifiedUtc = DateTime.UtcNow;
            ctx.Dirty = true;
            _log?.LogInformation("SetEndOfFile({FileName}) length={Length} -> SUCCESS", fileName, length);
            return NtStatus.Success;
        }
        catch (Exception ex)
        {
            _log?.LogWarning(ex, "SetEndOfFile('{Key}') -> error", ctx.Key);
            return NtStatus.Error;
        }
    }

    public NtStatus SetAllocationSize(string? fileName, long length, IDokanFileInfo info)
    {
        // Informational only; accepted silently.
        _log?.LogInformation("SetAllocationSize({FileName}) length={Length} -> SUCCESS", fileName, length);
        // The requested allocation size is not applied to the scratch or the inode.
        return NtStatus.Success;
    }

    /// <summary>
    /// Only validates the request. Returning success lets the delete become pending, and Cleanup
    /// performs it. Directories are refused here and go through DeleteDirectory instead.
    /// </summary>
    public NtStatus DeleteFile(string? fileName, IDokanFileInfo info)
    {
        var ctx = info.Context as FileContext;
        _log?.LogInformation("DeleteFile({FileName}) deleteOnClose={DOC} key='{Key}' dirty={Dirty} size={Size} openEtag='{Etag}'",
            fileName, info.DeletePending, ctx?.Key, ctx?.Dirty ?? false, ctx?.Size ?? 0, ctx?.OpenEtag ?? string.Empty);

        if (_opts.ReadOnly) return NtStatus.AccessDenied;
        if (ctx is null) return NtStatus.InvalidParameter;
        if (ctx.IsDirectory) return NtStatus.AccessDenied;

        // The actual delete happens in Cleanup when DeletePending is set;
        // we don't clear Context until then.
        return NtStatus.Success;
    }

    public NtStatus DeleteDirectory(string? fileName, IDokanFileInfo info)
    {
        if (_opts.ReadOnly) return NtStatus.AccessDenied;

        var ctx = info.Context as FileContext;
        if (ctx is null) return NtStatus.InvalidParameter;
        if (!ctx.IsDirectory) return NtStatus.NotADirectory;

        string prefix = ctx.Key.EndsWith('/') ? ctx.Key : ctx.Key + '/';
        // Drops the seeder's record of this prefix so the emptiness check below uses a fresh
        // listing rather than stale cache contents.
        _seeder.Invalidate(prefix);
        try
        {
            _seeder.SeedDirectoryAsync(prefix).GetAwaiter().GetResult();
            var children = _meta.ListChildrenAsync(prefix).GetAwaiter().GetResult();
            // Any child at all, including one known only from the cache, blocks the delete.
            if (children.Count > 0) return NtStatus.DirectoryNotEmpty;

            // The actual delete happens in Cleanup.
            return NtStatus.Success;
        }
        catch (Exception ex)
        {
            _log?.LogWarning(ex, "DeleteDirectory('{Key}') -> enumerate failed", ctx.Key);
            return NtStatus.Error;
        }
    }

    public NtStatus MoveFile(
        string? oldName, string? newName, bool replace, IDokanFileInfo info)
    {
        if (_opts.ReadOnly) return NtStatus.AccessDenied;

        // Both names are mapped to keys first so that a move onto the same key is treated as a
        // no-op.
        string sourceKey = _keys.ToRemoteKey(oldName);
        string targetKey = _keys.ToRemoteKey(newName);

        if (string.Equals(sourceKey, targetKey, StringComparison.Ordinal))
            return NtStatus.Success;

        var src = ResolveOrFault(oldName!);
        if (src is null) return NtStatus.ObjectNameNotFound;
        // Only single files can be moved; renaming a directory reports NotImplemented.
        if (src.IsDirectory) return NtStatus.NotImplemented;

        var dst = ResolveOrFault(newName!);
        if (dst is not null)
        {
            // An existing destination is replaced only when the caller asks for it, and never when
            // the destination is a directory.
            if (!replace) return NtStatus.ObjectNameCollision;
            if (dst.IsDirectory) return NtStatus.AccessDenied;
        }

        try
        {
            // The object is copied first. The cache is then updated and the source object deleted
            // last, so the source still exists if the copy throws.
            _s3.CopyObjectAsync(_opts.Bucket, sourceKey, _opts.Bucket, targetKey)
               .GetAwaiter().GetResult();
            // The new inode takes size, etag, content type and user metadata from the source.
            // CreationTimeUtc is not copied, so queries fall back to the modification time.
            var moved = new InodeRecord
            {
                Key              = targetKey,
                ParentPrefix     = _keys.ParentPrefixOf(targetKey),
                Name             = _keys.NameOf(targetKey),
                IsDirectory      = false,
                Size             = src.Size,
                Etag             = src.Etag,
                ContentType      = src.ContentType,
                LastModifiedUtc  = DateTime.UtcNow,
                LastSyncedUtc    = DateTime.UtcNow,
                UserMetadata     = src.UserMetadata,
            };
            _meta.UpsertAsync(moved).GetAwaiter().GetResult();
            _meta.DeleteAsync(sourceKey).GetAwaiter().GetResult();
            _meta.ClearNegativeAsync(targetKey).GetAwaiter().GetResult();
            // Marking the old key negative makes later lookups of the old path fail fast without
            // an S3 request.
            _meta.MarkNegativeAsync(sourceKey).GetAwaiter().GetResult();
            _s3.DeleteObjectAsync(_opts.Bucket, sourceKey).GetAwaiter().GetResult();

            // An open handle is pointed at the new key, so a later Cleanup uploads or deletes the
            // moved object.
            if (info.Context is FileContext ctx)
            {
                ctx.Key   = targetKey;
                ctx.Inode = moved;
            }
            _log?.LogInformation("MoveFile('{From}' -> '{To}') replace={Replace} -> SUCCESS", sourceKey, targetKey, replace);
            return NtStatus.Success;
        }
        catch (Exception ex)
        {
            _log?.LogWarning(ex, "MoveFile('{From}' -> '{To}') failed", sourceKey, targetKey);
            return NtStatus.Error;
        }
    }

    // ---------------------------------------------------------------------
    //  Lock / security
    // ---------------------------------------------------------------------

    public NtStatus LockFile(string? fileName, long offset, long length, IDokanFileInfo info)
        => NtStatus.NotImplemented;

    /// <summary>
    /// Byte-range locking is not supported; both lock callbacks return NotImplemented.
    /// </summary>
    public NtStatus UnlockFile(string? fileName, long offset, long length, IDokanFileInfo info)
        => NtStatus.NotImplemented;

    public NtStatus GetFileSecurity(
        string? fileName,
        out FileSystemSecurity? security,
        AccessControlSections sections,
        IDokanFileInfo info)
    {
        // No security descriptor is produced for any file.
        security = null;
        _log?.LogInformation("GetFileSecurity({FileName}) sections={Sections} -> NotImplemented", fileName, sections);
        return NtStatus.NotImplemented;
    }

    public NtStatus SetFileSecurity(
        string? fileName,
        FileSystemSecurity? security,
        AccessControlSections sections,
        IDokanFileInfo info)
    {
        _log?.LogInformation("SetFileSecurity({FileName}) sections={Sections} -> NotImplemented", fileName, sections);
        // Requests to set a security descriptor are refused.
        return NtStatus.NotImplemented;
    }

    // ---------------------------------------------------------------------
    //  Helpers
    // ---------------------------------------------------------------------

    private static bool IsWriteAccess(FileAccess access)
    {
        // Any one of these bits makes the open a write. Example: GenericRead | ReadAttributes
        // gives false, while Delete alone gives true.
        const long write = (long)(FileAccess.GenericWrite | FileAccess.GenericAll
                                | FileAccess.WriteData | FileAccess.AppendData
                                | FileAccess.Delete);
        return ((long)access & write) != 0;
    }

    private FileStream OpenScratchStream(FileContext ctx, bool seedFromS3)
    {
        // Assigns a scratch path if the context has none, so the stream can always be opened.
        if (string.IsNullOrEmpty(ctx.ScratchPath))
        {
            ctx.ScratchId   = ScratchFiles.NewScratchId();
            ctx.ScratchPath = ScratchFiles.PathFor(_opts.CacheRoot, ctx.ScratchId);
        }
        // Opens the scratch file, seeding it from the object when requested, using the inode size
        // as the expected length (0 if there is no inode).
        return Internal.S3ScratchSeeder.OpenAndMaybeSeedAsync(
            ctx.ScratchPath, _s3, _opts.Bucket, ctx.Key, seedFromS3, ctx.Inode?.Size ?? 0, CancellationToken.None)
                   .GetAwaiter().GetResult();
    }

    private static string NormalizeRootPrefix(string? p)
    {
        // Examples: null and "/" both give the empty string, and "\\a\\b\\" gives "a/b/".
        if (string.IsNullOrEmpty(p)) return string.Empty;
        string n = p.Replace('\\', '/').Trim('/');
        return n.Length == 0 ? string.Empty : n + '/';
    }

    private InodeRecord? ResolveOrFault(string winPath)
    {
        string key = _keys.ToRemoteKey(winPath);
        // The root is recognised either by an empty key or by a key equal to the root prefix
        // without its trailing '/'. A synthetic directory inode with an empty key is returned,
        // which FindFiles maps back to the normalized root prefix.
        if (string.IsNullOrEmpty(key) || key == _opts.RootPrefix?.TrimEnd('/'))
        {
            return new InodeRecord
            {
                Key               = string.Empty,
                IsDirectory       = true,
                IsSyntheticPrefix = true,
                Name              = string.Empty,
                LastModifiedUtc   = DateTime.UtcNow,
            };
        }

        var snap = _meta.TryGetAsync(key).GetAwaiter().GetResult();
        if (snap is not null) return snap;
        // A not-found marker ends the lookup without seeding or contacting S3.
        if (_meta.IsNegativelyCachedAsync(key).GetAwaiter().GetResult()) return null;

        // Not in cache: seed the parent listing batch-wide (so the next
        // lookup in the same directory is a hit), then do our own HEAD
        // for the exact key — Dokan's GetFileInformation(dir\name) must
        // return non-null even if the parent listing didn't include it
        // (S3 flat-namespace gotcha).
        string parent = _keys.ParentPrefixOf(key);
        try { _seeder.SeedDirectoryAsync(parent).GetAwaiter().GetResult(); }
        catch (Exception ex) { _log?.LogWarning(ex, "Resolve parent seed failed for '{Parent}'", parent); }

        // After seeding, both the file key and the folder-marker key with a trailing '/' are
        // tried.
        snap = _meta.TryGetAsync(key).GetAwaiter().GetResult();
        if (snap is not null) return snap;
        snap = _meta.TryGetAsync(key + "/").GetAwaiter().GetResult();
        if (snap is not null) return snap;

        // A HEAD failure is logged and treated as not found.
        try { return _seeder.SeedSingleAsync(key).GetAwaiter().GetResult(); }
        catch (Exception ex)
        {
            _log?.LogWarning(ex, "Resolve('{Win}') key='{Key}': HEAD threw", winPath, key);
            return null;
        }
    }

    private FileInformation ToFileInformation(InodeRecord inode)
    {
        // Only two base attributes are produced, Directory or Normal.
        var attrs = inode.IsDirectory
            ? System.IO.FileAttributes.Directory
            : System.IO.FileAttributes.Normal;
// On read-only mounts only files are flagged ReadOnly, so directories stay browsable.
if (_opts.ReadOnly && !inode.IsDirectory) attrs |= System.IO.FileAttributes.ReadOnly;

        var modUtc   = inode.LastModifiedUtc;
        // A missing creation time falls back to the modification time. Last access is also
        // reported as the modification time.
        var createUtc = inode.CreationTimeUtc ?? modUtc;

        return new FileInformation
        {
            FileName      = string.IsNullOrEmpty(inode.Name) ? string.Empty : inode.Name.TrimEnd('/'),
            Attributes    = attrs,
            Length        = inode.IsDirectory ? 0 : Math.Max(inode.Size, 0),
            CreationTime  = createUtc,
            LastAccessTime = modUtc,
            LastWriteTime  = modUtc,
        };
    }
}
