namespace Foundation.S3.Drive;

/// <summary>
/// Cache-sync policy. The cache holds
/// *plaintext* bytes (everything Dokan + CFAPI would
/// serve from the byte-range reader anyway), never ciphertext
/// or envelope bytes.
/// </summary>
public enum CacheSyncMode
{
    /// <summary>
    /// Today's behaviour. Chunks land in the cache when, and
    /// only when, a foreground read paths them in. No prefetch.
    /// Default.
    /// </summary>
    OnDemand = 0,

    /// <summary>
    /// Walk the bucket prefix at startup + register an S3 event
    /// subscription. Every object's size and ETag land in the
    /// shadow index (populating Explorer's properties + size
    /// columns) but no chunk bytes are read down.
    /// </summary>
    IndexAll = 1,

    /// <summary>
    /// IndexAll + chunks pulled in LRU-bytes-cap, foreground-first.
    /// </summary>
    FullSync = 2,
}
