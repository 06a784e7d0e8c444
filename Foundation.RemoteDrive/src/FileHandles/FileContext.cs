namespace Foundation.RemoteDrive.FileHandles;

/// <summary>
/// Per-open-file state. Carries the lease, the cached inode and the
/// scratch-file state for writes.
///
/// <para>
/// Reads do NOT touch scratch (the cache is the source of truth for
/// reads); writes always go through scratch to avoid in-place mutation
/// of the cache file.
/// </para>
/// </summary>
public sealed class FileContext : IDisposable
{
    /// <summary>Lease we acquired from <see cref="RemoteDrive.Locking.ILockManager"/>.</summary>
    public string LeaseId { get; set; } = default!;

    /// <summary>Write lease held by this handle, if any.</summary>
    public string WriteLeaseId { get; set; } = default!;

    /// <summary>Access mask granted at open.</summary>
    public uint GrantedAccess { get; set; }

    /// <summary>Etag the inode was opened at — pins this handle to that version even if S3 advances.</summary>
    public string OpenEtag { get; set; } = default!;

    /// <summary>True for directory enumeration handles.</summary>
    public bool IsDirectory { get; set; }

    /// <summary>S3 key being read.</summary>
    public string Key { get; set; } = default!;

    /// <summary>Cached inode metadata at open.</summary>
    public Cache.InodeRecord Inode { get; set; } = default!;

    /// <summary>Scratch file id for writes.</summary>
    public string ScratchId { get; set; } = default!;

    public string ScratchPath { get; set; } = default!;

    /// <summary>Open scratch stream (lazy). Set on first write.</summary>
    public System.IO.FileStream? Scratch { get; set; }

    /// <summary>True if any writes have queued against this handle.</summary>
    public bool Dirty { get; set; }

    /// <summary>Last length observed for the inode this context refers to.</summary>
    public long Size { get; set; }

    // ── Scratch operations ─────────────────────────────────

    /// <summary>
    /// Lazily create the scratch file and return its open stream. Other
    /// threads can safely call this concurrently via the lock.
    /// </summary>
    public System.IO.FileStream EnsureScratch(Func<System.IO.FileStream> opener)
    {
        lock (_scratchLock)
        {
            // The opener is called at most once per open stream, and it runs inside the lock.
            if (Scratch is null)
                Scratch = opener();
            return Scratch;
        }
    }

    /// <summary>
    /// Append-or-overwrite into scratch at <paramref name="offset"/>.
    /// With <paramref name="writeToEnd"/> the offset is ignored
    /// and the bytes go at the current end.
    /// </summary>
    public long WriteScratch(Func<System.IO.FileStream> opener, long offset, bool writeToEnd, byte[] buffer, int count)
    {
        lock (_scratchLock)
        {
            // The same lazy open as EnsureScratch, done under the same lock.
            var fs = Scratch ?? (Scratch = opener());
            // With writeToEnd, the position is the stream's length, not Size. The two can differ
            // if Size was set from outside.
            var targetPos = writeToEnd ? fs.Length : offset;
            fs.Position = targetPos;
            fs.Write(buffer, 0, count);
            // Flushing after every write sends each write down to the file, at a cost of one flush
            // per call.
            fs.Flush();
            // A write inside the current data never shrinks Size. For example, Size 100 with a
            // 10-byte write at 20 stays 100, and 10 bytes at 95 gives 105.
            var newSize = Math.Max(Size, targetPos + count);
            Size = newSize;
            return newSize;
        }
    }

    /// <summary>Read from scratch handle.</summary>
    public int ReadScratch(long offset, int count, byte[] buffer)
    {
        lock (_scratchLock)
        {
            var fs = Scratch;
            // With no scratch stream there are 0 bytes to read, even when Size is greater than 0.
            if (fs is null) return 0;
            fs.Position = offset;
            return fs.Read(buffer, 0, count);
        }
    }

    /// <summary>Truncate/extend scratch to new length.</summary>
    public long SetScratchLength(Func<System.IO.FileStream> opener, long length)
    {
        lock (_scratchLock)
        {
            var fs = Scratch ?? (Scratch = opener());
            // Sets Size exactly, so a shrink is recorded, unlike a write.
            fs.SetLength(length);
            fs.Flush();
            Size = length;
            return length;
        }
    }

    public void FlushScratch()
    {
        lock (_scratchLock)
        {
            // Flush errors are dropped, so a failed flush is not reported here.
            try { Scratch?.Flush(); } catch { /* ignore */ }
        }
    }

    public void CloseScratch()
    {
        lock (_scratchLock)
        {
            // Flushing and disposing are done one at a time, so a flush that fails still lets the
            // stream be disposed and cleared.
            try { Scratch?.Flush(); } catch { /* ignore */ }
            try { Scratch?.Dispose(); } catch { /* ignore */ }
            Scratch = null;
        }
    }

    private readonly object _scratchLock = new();

    /// <summary>
    /// Safe to call more than once, since CloseScratch leaves Scratch null.
    /// </summary>
    public void Dispose()
    {
        CloseScratch();
    }
}
