using System.Collections.Concurrent;

namespace Foundation.RemoteDrive.Locking;

/// <summary>
/// Single-process <see cref="ILockManager"/> — all state lives in
/// in-memory concurrent dictionaries. No persistence, no cross-process
/// safety, no expiry sweeper. Use only for unit tests, in-proc hosts
/// and prototype integrations.
///
/// <para>
/// Production hosts use <see cref="LocalLockManager"/> (per-machine)
/// or <see cref="BouncerLockManager"/> (team-shared via Bouncer).
/// </para>
/// </summary>
public sealed class InMemoryLockManager : ILockManager
{
    /// <summary>
    /// Every list inside these dictionaries is a plain List, so it may only be read or changed
    /// while _gate is held, even though the dictionary itself is concurrent.
    /// </summary>
    private readonly ConcurrentDictionary<string, List<OpenEntry>> _opens
        = new(StringComparer.Ordinal);
    private readonly ConcurrentDictionary<string, FileLock> _writeLeases
        = new(StringComparer.Ordinal);
    private readonly ConcurrentDictionary<string, List<ByteRangeLock>> _byteRanges
        = new(StringComparer.Ordinal);

    /// <summary>
    /// Advanced with Interlocked, so a value is never handed out twice. Ids and fence tokens are
    /// kept apart so fence tokens stay consecutive for leases.
    /// </summary>
    private long _fenceCounter;
    private long _idCounter;

    /// <summary>
    /// Object guarding mutations on the open-handle, write-lease and
    /// byte-range state.
    /// </summary>
    private readonly object _gate = new();

    /// <summary>No schema work; the in-memory dictionaries are already
    /// initialized in the field initializers above.</summary>
    public Task InitializeAsync(CancellationToken ct = default)
        => Task.CompletedTask;

    #region Open handle tracking

    private sealed class OpenEntry
    {
        public string LeaseId { get; set; } = default!;
        public string Key { get; set; } = default!;
        public uint GrantedAccess { get; set; }
        public uint ShareAccess { get; set; }
        public string Owner { get; set; } = default!;
    }

    /// <summary>
    /// Register a new open handle under a fresh lease id. Share modes are
    /// not evaluated here: the returned registration always reports
    /// <c>ConflictedWithExistingHandle = false</c>.
    /// </summary>
    public Task<OpenRegistration> RegisterOpenAsync(string key, uint grantedAccess, uint shareAccess, string owner, CancellationToken ct = default)
    {
        // The key is not checked, so the same key can hold any number of opens at once.
        var leaseId = "urn:open:" + Guid.NewGuid().ToString("N");

        var newOpen = new OpenEntry
        {
            LeaseId = leaseId,
            Key = key,
            GrantedAccess = grantedAccess,
            ShareAccess = shareAccess,
            Owner = owner,
        };

        lock (_gate)
        {
            var opens = _opens.GetOrAdd(key, _ => new List<OpenEntry>());
            opens.Add(newOpen);
        }

        return Task.FromResult(new OpenRegistration
        {
            LeaseId = leaseId,
            Key = key,
            GrantedAccess = grantedAccess,
            ShareAccess = shareAccess,
            ConflictedWithExistingHandle = false,
        });
    }

    /// <summary>
    /// No-op if the leaseId isn&#8217;t found; idempotent so the close
    /// path can fire multiple times.
    /// </summary>
    public Task ReleaseOpenAsync(string leaseId, CancellationToken ct = default)
    {
        if (string.IsNullOrEmpty(leaseId)) return Task.CompletedTask;

        lock (_gate)
        {
            // Searches every key, because only the lease id is known. The cost grows with the
            // number of keys that have open handles.
            foreach (var kvp in _opens)
            {
                var idx = kvp.Value.FindIndex(e => e.LeaseId == leaseId);
                if (idx >= 0)
                {
                    kvp.Value.RemoveAt(idx);
                    // Empty lists are removed so that OpenCount falls to 0 and the dictionary does
                    // not grow without bound.
                    if (kvp.Value.Count == 0)
                        _opens.TryRemove(kvp.Key, out _);
                    return Task.CompletedTask;
                }
            }
        }

        return Task.CompletedTask;
    }

    /// <summary>Number of currently-registered open handles for a key.</summary>
    public int OpenCount(string key)
    {
        // Taken under the lock because the List count can change while another thread adds or
        // removes.
        lock (_gate)
        {
            return _opens.TryGetValue(key, out var opens) ? opens.Count : 0;
        }
    }

    #endregion

    #region Write leases

    /// <summary>
    /// Issue a write lease for <paramref name="key"/>. Throws
    /// <see cref="InvalidOperationException"/> if a live lease is already
    /// held by a different owner; refreshes expiry if the existing lease
    /// is the same owner or has expired.
    /// </summary>
    public Task<FileLock> AcquireWriteLeaseAsync(string key, string owner, int timeoutSeconds = 300, CancellationToken ct = default)
    {
        // Values of zero or less become 300 s, and anything above 1800 s becomes 1800 s.
        timeoutSeconds = ClampTimeout(timeoutSeconds);

        lock (_gate)
        {
            if (_writeLeases.TryGetValue(key, out var existing))
            {
                // Owners are compared ignoring case. An expired lease goes to the new caller but
                // keeps its LeaseId and FenceToken, so the new owner does not get a newer fence.
                if (string.Equals(existing.Owner, owner, StringComparison.OrdinalIgnoreCase)
                    || existing.ExpiresUtc <= DateTime.UtcNow)
                {
                    existing.ExpiresUtc = DateTime.UtcNow.AddSeconds(timeoutSeconds);
                    existing.Owner = owner;
                    return Task.FromResult(existing);
                }

                // A live lease held by another owner throws rather than returning null, unlike
                // Refresh and Release.
                throw new InvalidOperationException(
                    $"Write lease for '{key}' is held by '{existing.Owner}' until {existing.ExpiresUtc:O}.");
            }

            var newLock = new FileLock
            {
                Id = Interlocked.Increment(ref _idCounter),
                LeaseId = "urn:write-lease:" + Guid.NewGuid().ToString("N"),
                Key = key,
                Owner = owner,
                Scope = "exclusive",
                CreatedUtc = DateTime.UtcNow,
                ExpiresUtc = DateTime.UtcNow.AddSeconds(timeoutSeconds),
                FenceToken = Interlocked.Increment(ref _fenceCounter),
            };

            // At most one lease per key; this overwrites only when none exists, since expired
            // leases are reused above.
            _writeLeases[key] = newLock;
            return Task.FromResult(newLock);
        }
    }

    /// <summary>
    /// Heartbeat: bumps <c>ExpiresUtc</c> for a live lease. Same owner
    /// only — refreshing a lease held by someone else returns
    /// <c>null</c> so the caller can surface FILE_LOCK_CONFLICT
    /// instead of silently clobbering.
    /// </summary>
    public Task<FileLock?> RefreshWriteLeaseAsync(string leaseId, string owner, int timeoutSeconds = 300, CancellationToken ct = default)
    {
        timeoutSeconds = ClampTimeout(timeoutSeconds);

        lock (_gate)
        {
            // Scans every lease, O(n) over all keys. An expired lease is still found and extended
            // here.
            var found = _writeLeases.Values.FirstOrDefault(l => l.LeaseId == leaseId);
            if (found is null) return Task.FromResult<FileLock?>(null);

            // On an owner mismatch the lease is left unchanged and null is returned.
            if (!string.Equals(found.Owner, owner, StringComparison.OrdinalIgnoreCase))
                return Task.FromResult<FileLock?>(null);

            found.ExpiresUtc = DateTime.UtcNow.AddSeconds(timeoutSeconds);
            return Task.FromResult<FileLock?>(found);
        }
    }

    /// <summary>
    /// Release by leaseId, owner-gated. Returns false on no-match or
    /// owner mismatch. Locks whose owner doesn&#8217;t match are left
    /// in place &mdash; we don&#8217;t blindly remove on a mismatch,
    /// because that would let a misbehaving client steal-and-free a
    /// lease it doesn&#8217;t own.
    /// </summary>
    public Task<bool> ReleaseWriteLeaseAsync(string leaseId, string owner, CancellationToken ct = default)
    {
        if (string.IsNullOrEmpty(leaseId)) return Task.FromResult(false);

        lock (_gate)
        {
            foreach (var kvp in _writeLeases)
            {
                if (kvp.Value.LeaseId != leaseId) continue;
                // Stops at the first lease id that matches; lease ids are unique GUIDs, so no
                // second match can follow.
                if (!string.Equals(kvp.Value.Owner, owner, StringComparison.OrdinalIgnoreCase))
                    return Task.FromResult(false);

                _writeLeases.TryRemove(kvp.Key, out _);
                return Task.FromResult(true);
            }
        }

        return Task.FromResult(false);
    }

    #endregion

    #region Byte-range locks

    /// <summary>
    /// Try to acquire a byte range on <paramref name="key"/>. Returns
    /// <c>false</c> if the requested range overlaps an existing lock
    /// and either of the two is exclusive.
    /// </summary>
    public Task<bool> TryAcquireByteRangeAsync(string key, long offset, long length, bool exclusive, string owner, CancellationToken ct = default)
    {
        lock (_gate)
        {
            // The list is created even if the request is then refused, so an empty list can stay
            // under the key until a release runs.
            var ranges = _byteRanges.GetOrAdd(key, _ => new List<ByteRangeLock>());

            foreach (var existing in ranges)
            {
                // Locks from the same owner are checked as well, so an owner can block its own
                // second exclusive request.
                if (!existing.Overlaps(offset, length)) continue;

                // Two shared locks may overlap; an exclusive lock on either side refuses the
                // request.
                if (existing.Exclusive || exclusive)
                    return Task.FromResult(false);
            }

            ranges.Add(new ByteRangeLock
            {
                Id = Interlocked.Increment(ref _idCounter),
                Key = key,
                Offset = offset,
                Length = length,
                Exclusive = exclusive,
                Owner = owner,
                ExpiresUtc = DateTime.MaxValue, // no expiry on byte-range locks
            });

            return Task.FromResult(true);
        }
    }

    /// <summary>
    /// Release a byte-range lock matching key+range+owner. Idempotent
    /// for non-matching requests.
    /// </summary>
    public Task ReleaseByteRangeAsync(string key, long offset, long length, string owner, CancellationToken ct = default)
    {
        lock (_gate)
        {
            if (!_byteRanges.TryGetValue(key, out var ranges))
                return Task.CompletedTask;

            // Needs an exact offset and length match. A sub-range or merged range does not release
            // anything, and only the first match is removed.
            var idx = ranges.FindIndex(r =>
                r.Offset == offset && r.Length == length && string.Equals(r.Owner, owner, StringComparison.OrdinalIgnoreCase));

            if (idx >= 0)
                ranges.RemoveAt(idx);

            // Also clears an empty list left behind by a refused acquire.
            if (ranges.Count == 0) _byteRanges.TryRemove(key, out _);
        }

        return Task.CompletedTask;
    }

    /// <summary>Get all byte-range locks currently registered for a key.</summary>
    public Task<IReadOnlyList<ByteRangeLock>> GetByteRangesAsync(string key, CancellationToken ct = default)
    {
        lock (_gate)
        {
            if (!_byteRanges.TryGetValue(key, out var ranges))
                return Task.FromResult<IReadOnlyList<ByteRangeLock>>(Array.Empty<ByteRangeLock>());

            // Hands back a copy, so callers can enumerate it without holding the lock. The lock
            // objects themselves are shared, not copied.
            return Task.FromResult<IReadOnlyList<ByteRangeLock>>(ranges.ToArray());
        }
    }

    #endregion

    /// <summary>
    /// For example, 0 gives 300, 600 stays 600, and 5000 gives 1800.
    /// </summary>
    private static int ClampTimeout(int seconds) => seconds <= 0
        ? 300       // default 5 minutes
        : seconds > 1800 ? 1800 : seconds; // max 30 minutes
}
