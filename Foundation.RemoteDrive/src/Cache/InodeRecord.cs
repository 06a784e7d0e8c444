namespace Foundation.RemoteDrive.Cache;

/// <summary>
/// Representation of remote file-system metadata (the inode cache).
/// 
/// Every remote entry — whether fetched just now or dirtied locally — gets cached
/// here so directory enumerations and attribute queries do not hit the network.
/// </summary>
public class InodeRecord
{
    /// <summary>Monotonically increasing identifier assigned by the cache.</summary>
    public long Id { get; set; }

    /// <summary>Canonical remote key/path of the entry, used as the lookup primary key.</summary>
    public string Key { get; set; }

    /// <summary>Remote key of the parent directory; enables listing children by parent prefix.</summary>
    public string ParentPrefix { get; set; }

    /// <summary>Display name (last path segment) of the remote entry.</summary>
    public string Name { get; set; }

    /// <summary>True when the remote entry is a directory.</summary>
    public bool IsDirectory { get; set; }

    /// <summary>Size of the remote file in bytes. Zero for synthetic directory prefixes.</summary>
    public long Size { get; set; }

    /// <summary>Opaque content token from the remote store; used for optimistic concurrency control.</summary>
    public string? Etag { get; set; }

    /// <summary>MIME content type reported by the remote store, when known.</summary>
    public string? ContentType { get; set; }

    /// <summary>Last-modified timestamp (UTC) reported by the remote store.</summary>
    public DateTime LastModifiedUtc { get; set; }

    /// <summary>Creation timestamp (UTC) reported by the remote store; null when unavailable.</summary>
    public DateTime? CreationTimeUtc { get; set; }

    /// <summary>Free-form key/value metadata (e.g. DocStore user metadata).</summary>
    public Dictionary<string, string> UserMetadata { get; set; }

    /// <summary>UTC timestamp of the most recent successful sync of this record with the remote store.</summary>
    public DateTime LastSyncedUtc { get; set; }

    /// <summary>True when this entry has local offline modifications pending upload.</summary>
    public bool Dirty { get; set; }

    /// <summary>
    /// True for synthetic directory entries (trailing <c>"/"</c>) that do not correspond to a real remote object.
    /// </summary>
    public bool IsSyntheticPrefix { get; set; }
}

/// <summary>
/// Tracks keys known to be absent remotely for a short time-to-live window,
/// avoiding repeated "GetFile → 404" probes.
/// </summary>
public class NegativeCacheRecord
{
    /// <summary>Monotonically increasing identifier assigned by the cache.</summary>
    public long Id { get; set; }

    /// <summary>Canonical remote key/path that is known to be absent.</summary>
    public string Key { get; set; }

    /// <summary>UTC expiry time.</summary>
    public DateTime ExpiresUtc { get; set; }
}

/// <summary>
/// Queue entry representing a local write that needs draining.
/// 
/// Populated by <c>EnqueueDirtyAsync</c>. The drain marks the entry complete on
/// success, or records the failure reason and increments the attempt count
/// so the back-off logic can decide whether to retry or give up.
/// </summary>
public class DirtyWriteRecord
{
    /// <summary>Monotonically increasing identifier assigned by the cache queue.</summary>
    public long Id { get; set; }

    /// <summary>Canonical remote key/path the write targets once flushed.</summary>
    public string Key { get; set; }

    /// <summary>On-disk scratch file holding the buffered local bytes awaiting upload.</summary>
    public string ScratchPath { get; set; }

    /// <summary>Etag the local file observed when the handle was opened; used to detect remote conflicts during drain.</summary>
    public string? OpenEtag { get; set; }

    /// <summary>Byte size of the buffered scratch file at enqueue time.</summary>
    public long Size { get; set; }

    /// <summary>UTC timestamp when the write was enqueued; the queue is drained oldest-first.</summary>
    public DateTime EnqueuedUtc { get; set; }

    /// <summary>Number of drain attempts so far; incremented by <c>MarkDirtyFailedAsync</c>.</summary>
    public int Attempts { get; set; }

    /// <summary>Most recent drain failure reason.</summary>
    public string? LastError { get; set; }
}
