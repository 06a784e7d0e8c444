using System.Buffers;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;
using Foundation.RemoteDrive.Cache;
using Foundation.RemoteDrive.Internal;
using Foundation.S3.Drive.Cache;
using Foundation.S3.Drive.CloudFiles.Interop;
using Foundation.S3.Drive.SoftDelete;
using Foundation.S3.Drive.WriteBack;
using Foundation.S3.Models;
using Microsoft.Extensions.Logging;
using Microsoft.Win32.SafeHandles;

namespace Foundation.S3.Drive.CloudFiles;

/// <summary>
/// Windows Cloud Files API provider. Replaces the Dokan
/// mount path on Windows hosts. Sibling to <c>FuseS3DriveFilesystem</c>
/// (macOS) and <c>S3DriveHost</c> (Dokan).
/// <para>
/// Same orchestration shape as the FUSE provider: lazy placeholder
/// population via on-demand callbacks (FETCH_PLACEHOLDERS), range fetches
/// via cache hierarchy (FETCH_DATA), close-time write-back to S3.
/// </para>
/// </summary>
public sealed class S3CloudFilesProvider : IDisposable
{
    /// <summary>
    /// Caps each transfer page at 4 MiB.
    /// Keeps peak managed allocation flat regardless of how large the
    /// requested range is.
    /// </summary>
    private const int TransferPageBytes = 4 * 1024 * 1024;

    private readonly S3DriveOptions _opts;
    private readonly S3Client _s3;
    private readonly IChunkCache _chunks;
    private readonly IMetadataCache _meta;
    private readonly BucketSeeder _seeder;
    private readonly WriteBackQueue _writeBack;
    private readonly BucketCrawler? _crawler;
    private readonly KeyMapper _keys;
    private readonly ILogger<S3CloudFilesProvider> _log;

    private CF_CALLBACK_REGISTRATION[]? _callbackTable;
    private GCHandle _callbackTableHandle;

    // Hold delegate references alive for the connection lifetime.
    private CF_CALLBACK[]? _delegateRoots;

    private CF_CONNECTION_KEY _conn;
    private bool _connected;

    /// <summary>
    /// Watches the sync root for files written via plain NTFS (Explorer
    /// copy, robocopy) so they get uploaded without a cfapi callback.
    /// </summary>
    private FileSystemWatcher? _newFileWatcher;

    /// <summary>Cancels the watcher drain loop; cancelled in <see cref="Disconnect"/>.</summary>
    private CancellationTokenSource? _watcherCts;

    private readonly SoftDeleteService _softDelete;

    private readonly ConcurrentInflight _inflight = new();

    /// <summary>
    /// Post-<c>CfConvertToPlaceholder</c> upload guard. cfapi may fire
    /// <c>FILE_CLOSE_COMPLETION</c> more than once per upload (one for the
    /// conversion itself, one for the user's actual write-out). Without
    /// this set, the second close might trigger a second write-back while
    /// the first is still in flight, racing on etag/S3 PUT.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte> _uploadsInFlight = new();

    /// <summary>
    /// Per-S3-key write-back backoff state. Mirror of S3/Fuse's
    /// <c>RenameRetryQueue</c>
    /// pattern — when a write-back times out or errors, the next attempt
    /// is gated by a delay drawn from a backoff schedule so a transient
    /// issue (Wi-Fi blip, network partition, S3 503) doesn't hammer S3
    /// in a tight retry loop.
    /// </summary>
    private readonly ConcurrentDictionary<string, WriteBackBackoff> _writeBackBackoff = new();

    /// <summary>
    /// Paths reported by the new-file watcher, keyed by absolute path,
    /// with the time of the most recent event. Drained once quiet for
    /// <see cref="WatcherDebounce"/>.
    /// </summary>
    private readonly ConcurrentDictionary<string, DateTime> _pendingWatcherFiles =
        new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Backoff schedule applied to consecutive write-back failures for the
    /// same path. After the Nth failure we hold off for index min(N-1, len-1)
    /// before retrying. Eventually it plateaus at the maximum — the writeback
    /// just keeps trying on this ceiling cadence until either the upload
    /// finally succeeds or the placeholder/file is deleted out from under it.
    /// </summary>
    private static readonly TimeSpan[] WriteBackBackoffSchedule =
    {
        TimeSpan.FromSeconds(5),
        TimeSpan.FromSeconds(15),
        TimeSpan.FromSeconds(30),
        TimeSpan.FromSeconds(60),
        TimeSpan.FromSeconds(120),
    };

    /// <summary>
    /// How long a watched path must stay quiet before it is uploaded.
    /// </summary>
    private static readonly TimeSpan WatcherDebounce = TimeSpan.FromSeconds(3);

    /// <summary>
    /// Tracks a single S3 key in the write-back retry queue. Replaced on each
    /// new attempt that fails — success clears the entry. Mirrors
    /// <c>RenameRetryQueue</c>'s shape on S3 / FUSE.
    /// </summary>
    private sealed class WriteBackBackoff
    {
        /// <summary>
        /// The time is UTC wall-clock. A close before it is skipped, and the first close after it
        /// retries.
        /// </summary>
        public DateTime NextEligibleUtc;
        public int ConsecutiveFailures;
    }

    public S3CloudFilesProvider(
        S3DriveOptions opts,
        S3Client s3,
        IChunkCache chunks,
        IMetadataCache meta,
        BucketSeeder seeder,
        WriteBackQueue writeBack,
        SoftDeleteService softDelete,
        ILogger<S3CloudFilesProvider> log,
        BucketCrawler? crawler = null)
    {
        _opts = opts ?? throw new ArgumentNullException(nameof(opts));
        _s3 = s3 ?? throw new ArgumentNullException(nameof(s3));
        _chunks = chunks ?? throw new ArgumentNullException(nameof(chunks));
        _meta = meta ?? throw new ArgumentNullException(nameof(meta));
        _seeder = seeder ?? throw new ArgumentNullException(nameof(seeder));
        _writeBack = writeBack ?? throw new ArgumentNullException(nameof(writeBack));
        _softDelete = softDelete ?? throw new ArgumentNullException(nameof(softDelete));
        _crawler = crawler;
        _keys = new KeyMapper(opts.RootPrefix);
        _log = log;
    }

    /// <summary>
    /// Registers the sync root with the cldflt filter and starts handling
    /// callbacks on a thread-pool thread. Returns immediately; the
    /// connection lives until <see cref="Disconnect"/> is called (or the
    /// process exits — the kernel tears down the connection automatically).
    /// </summary>
    public void Connect()
    {
        // A second Connect is a no-op, so the callback table and connection key are never replaced
        // while connected.
        if (_connected) return;

        // 1. Build the callback registration table. Each entry needs a
        //    stable function pointer kept alive through the connection's
        //    lifetime — Marshal.GetFunctionPointerForDelegate returns a
        //    pointer that is valid as long as the managed delegate is
        //    reachable from a rooted reference. We pin both the table and
        //    keep the delegates in _delegateRoots for the lifetime of the
        //    connection (cleared in Disconnect()).
        _delegateRoots = new CF_CALLBACK[]
        {
            OnFetchData,
            OnFetchPlaceholders,
            OnCancelFetchData,
            OnNotifyDehydrate,
            OnNotifyDelete,
            OnNotifyRename,
            OnNotifyFileOpenCompletion,
            OnNotifyFileCloseCompletion,
        };

        // The array must end with a NONE entry. cfapi walks the registrations until it finds that
        // terminator.
        _callbackTable = new[]
        {
            new CF_CALLBACK_REGISTRATION
            {
                Type = CF_CALLBACK_TYPE.FETCH_DATA,
                Callback = Marshal.GetFunctionPointerForDelegate(_delegateRoots[0]),
            },
            new CF_CALLBACK_REGISTRATION
            {
                Type = CF_CALLBACK_TYPE.FETCH_PLACEHOLDERS,
                Callback = Marshal.GetFunctionPointerForDelegate(_delegateRoots[1]),
            },
            new CF_CALLBACK_REGISTRATION
            {
                Type = CF_CALLBACK_TYPE.CANCEL_FETCH_DATA,
                Callback = Marshal.GetFunctionPointerForDelegate(_delegateRoots[2]),
            },
            new CF_CALLBACK_REGISTRATION
            {
                Type = CF_CALLBACK_TYPE.NOTIFY_DEHYDRATE,
                Callback = Marshal.GetFunctionPointerForDelegate(_delegateRoots[3]),
            },
            new CF_CALLBACK_REGISTRATION
            {
                Type = CF_CALLBACK_TYPE.NOTIFY_DELETE,
                Callback = Marshal.GetFunctionPointerForDelegate(_delegateRoots[4]),
            },
            new CF_CALLBACK_REGISTRATION
            {
                Type = CF_CALLBACK_TYPE.NOTIFY_RENAME,
                Callback = Marshal.GetFunctionPointerForDelegate(_delegateRoots[5]),
            },
            new CF_CALLBACK_REGISTRATION
            {
                Type = CF_CALLBACK_TYPE.NOTIFY_FILE_OPEN_COMPLETION,
                Callback = Marshal.GetFunctionPointerForDelegate(_delegateRoots[6]),
            },
            new CF_CALLBACK_REGISTRATION
            {
                Type = CF_CALLBACK_TYPE.NOTIFY_FILE_CLOSE_COMPLETION,
                Callback = Marshal.GetFunctionPointerForDelegate(_delegateRoots[7]),
            },
            new CF_CALLBACK_REGISTRATION { Type = CF_CALLBACK_TYPE.NONE, Callback = IntPtr.Zero },
        };

        // 2. Pin the table for the connection lifetime — the kernel reads
        //    it during CfConnectSyncRoot and may not reference it again
        //    afterward, but it's still safest to keep the bytes valid.
        _callbackTableHandle = GCHandle.Alloc(_callbackTable, GCHandleType.Pinned);

        // 3. Connect.
        int hr = CldApi.CfConnectSyncRoot(
            _opts.SyncRootPath,
            _callbackTableHandle.AddrOfPinnedObject(),
            IntPtr.Zero,
            CF_CONNECT_FLAGS.REQUIRE_PROCESS_INFO | CF_CONNECT_FLAGS.REQUIRE_FULL_FILE_PATH,
            out _conn);

        // On failure the pin is freed, but the delegate roots stay set and _connected stays false.
        // A later Connect rebuilds both.
        if (hr < 0)
        {
            // The handle is freed before throwing so a failed connect does not leave a pinned
            // array behind.
            if (_callbackTableHandle.IsAllocated) _callbackTableHandle.Free();
            Marshal.ThrowExceptionForHR(hr);
        }

        _connected = true;
        _log?.LogInformation(
            "CloudFiles provider connected at {Path} (connection key={Key}).",
            _opts.SyncRootPath, _conn.Value);

        // Fire the population pass on a
        // background thread rather than blocking here, so connecting to a
        // large bucket doesn't hold up the caller while every folder's
        // placeholders are created.
        _populationCts = new CancellationTokenSource();
        // The population token source is created just before this call, because TriggerPopulation
        // captures its token when it starts.
        TriggerPopulation(source: "Connect");

        // Re-population on every BucketCrawler tick: every cycle picks up
        // any new files / renames / deletes from iOS or other writers.
        // Fires on a thread-pool thread, so we kick off our own
        // PopulatePlaceholdersAsync rather than blocking the crawler.
        if (_crawler is not null)
        {
            _crawler.MetadataCrawlComplete += OnMetadataCrawlComplete;
        }

        // FileSystemWatcher for NEW files copied directly into the sync root.
        // Files copied into the folder via Explorer or robocopy land as
        // regular NTFS files, not cfapi placeholders, so the
        // FILE_CLOSE_COMPLETION callback never fires and the upload never
        // starts. The watcher closes that gap: it reports file
        // creation/rename-into events so we can trigger a write-back.
        // Skipped in ReadOnly mode — no writes to produce.
        if (!_opts.ReadOnly)
        {
            // The watcher is started only outside read-only mode, so a read-only mount never
            // starts watcher uploads.
            StartNewFileWatcher();
        }
    }

    /// <summary>
    /// Installs a <see cref="FileSystemWatcher"/> on the sync root that
    /// detects new files copied in (Explorer drop, robocopy, any tool that
    /// writes via normal NTFS rather than cfapi placeholder conversion).
    /// Events are debounced per path and forwarded to
    /// <see cref="UploadWatchedFileAsync"/>.
    /// </summary>
    private void StartNewFileWatcher()
    {
        try
        {
            _watcherCts = new CancellationTokenSource();
            // Watching the whole tree also reports placeholders created by population passes.
            // Directories are filtered out in OnNewFileObserved.
            _newFileWatcher = new FileSystemWatcher(_opts.SyncRootPath)
            {
                IncludeSubdirectories = true,
                // Large buffer — ReadDirectoryChangesW event loss on
                // high-churn directories is a known cause of dropped
                // notifications. 64 KiB is the practical max.
                InternalBufferSize = 64 * 1024,
                NotifyFilter = NotifyFilters.FileName |
                               NotifyFilters.Size |
                               NotifyFilters.LastWrite,
            };
            _newFileWatcher.Created += OnNewFileObserved;
            _newFileWatcher.Changed += OnNewFileObserved;
            _newFileWatcher.Renamed += OnNewFileRenamed;
            _newFileWatcher.Error += OnNewFileWatcherError;
            _newFileWatcher.EnableRaisingEvents = true;

            // Background drain loop — pulls paths from _pendingWatcherFiles
            // once they've been quiet for WatcherDebounce, then calls
            // UploadWatchedFileAsync.
            _ = Task.Run(() => DrainWatcherQueueAsync(_watcherCts.Token));

            _log?.LogInformation(
                "New-file watcher started at {Path} (debounce={DebounceMs}ms).",
                _opts.SyncRootPath, (int)WatcherDebounce.TotalMilliseconds);
        }
        catch (Exception ex)
        {
            // Watcher setup is best-effort. If it fails the existing
            // close-time + crawler paths still cover most cases.
            _log?.LogWarning(ex,
                "Could not start new-file watcher at {Path}; Explorer-copy uploads will be deferred to next sweep.",
                _opts.SyncRootPath);
        }
    }

    /// <summary>
    /// FileSystemWatcher <c>Created</c>/<c>Changed</c> handler. Enqueues
    /// the absolute path with a timestamp; the drain loop debounces.
    /// </summary>
    private void OnNewFileObserved(object sender, FileSystemEventArgs e)
    {
        if (string.IsNullOrEmpty(e.FullPath)) return;
        // Only enqueue files (ignore directories — Directory.CreateDirectory
        // via CfCreatePlaceholders triggers our Changed filter too, but we
        // don't want to turn those into S3 PUTs).
        try
        {
            // Directories are dropped here, but only if they still exist when the event is
            // handled. If the existence check itself throws, the path is queued anyway, and
            // UploadWatchedFileAsync's File.Exists check then filters it.
            if (Directory.Exists(e.FullPath)) return;
        }
        catch { /* best-effort */ }
        _pendingWatcherFiles[e.FullPath] = DateTime.UtcNow;
    }

    /// <summary>
    /// FileSystemWatcher <c>Renamed</c> handler. Enqueues the new path,
    /// so a save-to-temp-then-rename completes on the destination.
    /// </summary>
    private void OnNewFileRenamed(object sender, RenamedEventArgs e)
    {
        // RenamedEventArgs derives from FileSystemEventArgs, and its FullPath is the destination.
        // Only the new name is queued. The old name is never uploaded or removed from the bucket
        // by this path.
        OnNewFileObserved(sender, e);
    }

    private void OnNewFileWatcherError(object sender, ErrorEventArgs e)
    {
        _log?.LogWarning(e.GetException(),
            "FileSystemWatcher reported an error; restarting watcher.");
        // Best-effort restart. The internal buffer can overflow under
        // violent bursts (e.g. robocopy of thousands of files); EnableRaisingEvents
        // toggle lets the watcher re-sync with the filesystem.
        try
        {
            // Toggling EnableRaisingEvents restarts the underlying directory watch. Events lost in
            // the overflow are not replayed, so files changed during the gap upload only when they
            // change again or through another path.
            _newFileWatcher!.EnableRaisingEvents = false;
            _newFileWatcher.EnableRaisingEvents = true;
        }
        catch (Exception ex)
        {
            _log?.LogWarning(ex, "Could not restart FileSystemWatcher.");
        }
    }

    /// <summary>
    /// Drains <see cref="_pendingWatcherFiles"/> on a timer. Any path that
    /// has been quiet for at least <see cref="WatcherDebounce"/> is handed
    /// to <see cref="UploadWatchedFileAsync"/> and removed from the queue.
    /// </summary>
    private async Task DrainWatcherQueueAsync(CancellationToken ct)
    {
        while (!ct.IsCancellationRequested)
        {
            try
            {
                await Task.Delay(TimeSpan.FromMilliseconds(500), ct).ConfigureAwait(false);

                var now = DateTime.UtcNow;
                List<string>? ready = null;
                foreach (var kv in _pendingWatcherFiles)
                {
                    // A path qualifies only once its newest event is at least 3 s old. With the
                    // 500 ms tick, an upload starts between 3.0 and 3.5 s after the last change.
                    if (now - kv.Value >= WatcherDebounce)
                        (ready ??= new List<string>()).Add(kv.Key);
                }
                if (ready is null) continue;

                foreach (var absolutePath in ready)
                {
                    // Try-remove BEFORE uploading so a Changed event that
                    // fired WHILE we were uploading re-queues cleanly.
                    _pendingWatcherFiles.TryRemove(absolutePath, out _);

                    try
                    {
                        await UploadWatchedFileAsync(absolutePath, ct).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        _log?.LogWarning(ex,
                            "DrainWatcherQueueAsync: upload of '{Path}' threw; will retry on next change.",
                            absolutePath);
                    }
                }
            }
            catch (OperationCanceledException) { break; }
            catch (Exception ex)
            {
                _log?.LogWarning(ex,
                    "DrainWatcherQueueAsync: unexpected exception; continuing.");
            }
        }
    }

    /// <summary>
    /// Uploads a file observed by the FileSystemWatcher to S3. Handles both
    /// regular NTFS files (fresh additions via Explorer-copy / robocopy —
    /// PUT to S3, file stays a regular file) and existing cfapi
    /// placeholders (rehydrated-modified — PUT to S3, then mark in-sync).
    /// </summary>
    private async Task UploadWatchedFileAsync(string absolutePath, CancellationToken ct)
    {
        // A file deleted between its debounce and this check is dropped silently.
        if (!File.Exists(absolutePath)) return;

        // Translate absolute path → sync-root-relative → S3 key.
        var root = _opts.SyncRootPath?.TrimEnd('\\', '/') ?? string.Empty;
        if (string.IsNullOrEmpty(root)) return;
        // This is a plain prefix test. A sibling folder whose name starts with the root's name
        // would also pass it.
        if (!absolutePath.StartsWith(root, StringComparison.OrdinalIgnoreCase))
        {
            _log?.LogDebug(
                "UploadWatchedFileAsync: '{Path}' is outside sync root '{Root}'; skipping.",
                absolutePath, root);
            return;
        }
        // The root is trimmed of trailing separators above, so a file at <root>\a\b.txt yields
        // "a\b.txt". A leading backslash is re-added because ToRemoteKey is also fed cfapi's
        // "\"-rooted normalized paths.
        var relative = absolutePath.Substring(root.Length).TrimStart('\\', '/');
        var s3Key = _keys.ToRemoteKey("\\" + relative);

        // Avoid double-upload: if FILE_CLOSE_COMPLETION already queued
        // this key, let the close-path handler win — it's handling the
        // cfapi-placeholder-modified case correctly.
        if (!_uploadsInFlight.TryAdd(s3Key, 0))
        {
            _log?.LogDebug(
                "UploadWatchedFileAsync: '{Key}' already in flight via cfapi callback; skipping.",
                s3Key);
            return;
        }

        try
        {
            // Open with FileShare.ReadWrite so we don't block other
            // readers or writers.
            FileStream fs;
            try
            {
                fs = new FileStream(
                    absolutePath,
                    FileMode.Open,
                    FileAccess.Read,
                    FileShare.ReadWrite,
                    bufferSize: 4096,
                    FileOptions.Asynchronous);
            }
            catch (IOException ioex)
            {
                // File still being written (Explorer copy in progress) —
                // put it back in the watcher queue so the drain loop
                // tries again once it has been quiet.
                _log?.LogDebug(
                    "UploadWatchedFileAsync: '{Path}' is locked ({Msg}); re-enqueuing.",
                    absolutePath, ioex.Message);
                // Writing a fresh timestamp restarts the debounce, so a locked file is retried no
                // sooner than WatcherDebounce (3 s) later, and again on every lock until the open
                // succeeds.
                _pendingWatcherFiles[absolutePath] = DateTime.UtcNow;
                return;
            }
            catch (UnauthorizedAccessException uex)
            {
                _log?.LogWarning(
                    "UploadWatchedFileAsync: '{Path}' unreadable: {Msg}",
                    absolutePath, uex.Message);
                return;
            }

            try
            {
                // SafeFileHandle can be invalid if the file was unmounted /
                // sync root disconnected mid-watcher event. Defensive
                // checks here avoid handing a stale handle to TryGetModifiedDataSize
                // or cfapi's SetInSync API, which can hang on a closed handle.
                var handle = fs.SafeFileHandle;
                // Uploading or setting sync state through an invalid handle is avoided. The
                // debounce entry is already gone, so only a new change retries.
                if (handle is null || handle.IsInvalid || handle.IsClosed)
                {
                    _log?.LogWarning(
                        "UploadWatchedFileAsync: '{Key}' has invalid SafeFileHandle (Invalid={Invalid}, Closed={Closed}); skipping upload.",
                        s3Key, handle?.IsInvalid, handle?.IsClosed);
                    return;
                }

                // Determine whether this is already a cfapi placeholder
                // whose bytes we just rehydrated+modified.
                bool isPlaceholder = TryGetModifiedDataSize(handle, out long dirtyBytes);
                long fileSize = fs.Length;

                if (isPlaceholder)
                {
                    // cfapi placeholder with bytes cached or modified.
                    // Only re-upload if there's actually local dirty
                    // data — clean placeholders have no new bytes to
                    // send, and unconditionally PUTting the same content
                    // would shuffle etags on every directory event.
                    if (dirtyBytes == 0)
                    {
                        _log?.LogDebug(
                            "UploadWatchedFileAsync: '{Key}' is a clean placeholder; skipping.",
                            s3Key);
                        return;
                    }
                    _log?.LogInformation(
                        "UploadWatchedFileAsync: '{Key}' is a placeholder with {Modified} dirty bytes; uploading.",
                        s3Key, dirtyBytes);
                }
                else
                {
                    _log?.LogInformation(
                        "UploadWatchedFileAsync: '{Key}' is a fresh non-placeholder file ({Size} bytes); uploading to S3.",
                        s3Key, fileSize);
                }

                // Upload to S3.
                fs.Position = 0;
                PutObjectResponse putResult;
                try
                {
                    putResult = await _s3.PutObjectAsync(
                        _opts.Bucket, s3Key, fs,
                        contentType: null, userMetadata: null).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    _log?.LogError(ex,
                        "UploadWatchedFileAsync: S3 PUT failed for '{Key}'; re-enqueuing.",
                        s3Key);
                    _pendingWatcherFiles[absolutePath] = DateTime.UtcNow;
                    return;
                }

                // S3 returns the ETag wrapped in double quotes. They are stripped so the stored
                // etag matches what the chunk cache is keyed with. A missing ETag is stored as an
                // empty string.
                var newEtag = (putResult?.ETag ?? string.Empty).Trim('"');

                // Refresh inode cache.
                var inode = await _meta.TryGetAsync(s3Key, default).ConfigureAwait(false);
                // A key with no cache row (for example, a file freshly copied in) gets a minimal
                // file record, so later FETCH_DATA and listings can find it.
                if (inode is null)
                {
                    inode = new InodeRecord
                    {
                        Key = s3Key,
                        ParentPrefix = _keys.ParentPrefixOf(s3Key),
                        Name = _keys.NameOf(s3Key),
                        IsDirectory = false,
                    };
                }
                // Size comes from fs.Length read before the PUT. If the file grew while uploading,
                // the stored size can differ from the bytes actually sent.
                inode.Etag = newEtag;
                inode.Size = fileSize;
                inode.LastModifiedUtc = DateTime.UtcNow;
                inode.LastSyncedUtc = DateTime.UtcNow;
                inode.Dirty = false;
                await _meta.UpsertAsync(inode, default).ConfigureAwait(false);

                // Fresh NTFS files stay regular files: converting them in
                // place would need exclusive access to the handle, which
                // the shared open above doesn't give.
                if (!isPlaceholder)
                {
                    _log?.LogDebug(
                        "UploadWatchedFileAsync: '{Key}' uploaded as regular NTFS file; CfConvertToPlaceholder skipped pending handle-access audit (see comment).",
                        s3Key);
                }

                // Mark the placeholder in-sync so Explorer stops showing
                // the dirty-arrow icon.
                if (isPlaceholder && handle is not null && !handle.IsInvalid && !handle.IsClosed)
                {
                    // The USN is passed as 0 and not checked afterwards. The in-sync flag is
                    // therefore set regardless of writes that landed after the PUT read the
                    // stream.
                    long usn2 = 0;
                    var hr = CldApi.CfSetInSyncState(
                        handle,
                        CF_IN_SYNC_STATE.IN_SYNC,
                        CF_SET_IN_SYNC_FLAGS.NONE,
                        ref usn2);
                    if (hr < 0)
                    {
                        _log?.LogWarning(
                            "CfSetInSyncState failed for '{Key}' (HRESULT 0x{Hr:X8}).",
                            s3Key, hr);
                    }
                }

                _log?.LogInformation(
                    "UploadWatchedFileAsync: '{Key}' uploaded (etag={Etag}, size={Size}, placeholder={Placeholder}).",
                    s3Key, newEtag, fileSize, isPlaceholder);
            }
            finally
            {
                fs.Dispose();
            }
        }
        finally
        {
            _uploadsInFlight.TryRemove(s3Key, out _);
        }
    }

    private void OnMetadataCrawlComplete() => TriggerPopulation(source: "MetadataCrawlComplete");

    /// <summary>
    /// Fires a background <see cref="PopulatePlaceholdersAsync"/> if one
    /// isn't already in flight. Cancellation is treated as a normal end;
    /// any other failure is logged.
    /// </summary>
    private void TriggerPopulation(string source)
    {
        // Single in-flight guard via Interlocked — never let two
        // PopulatePlaceholdersAsync instances run concurrently, since they
        // both walk the same metadata cache and would race the
        // CfCreatePlaceholders calls on the same sibling NTFS paths.
        if (Interlocked.CompareExchange(ref _populationInFlight, 1, 0) != 0)
        {
            _log?.LogDebug(
                "TriggerPopulation('{Source}'): a pass is already in flight; skipping.",
                source);
            return;
        }

        // The token is read once at trigger time. A pass started before Disconnect keeps that
        // token even after _populationCts is replaced.
        var popCt = _populationCts?.Token ?? CancellationToken.None;
        _ = Task.Run(async () =>
        {
            try
            {
                _log?.LogDebug("PopulatePlaceholdersAsync triggered by {Source}.", source);
                await PopulatePlaceholdersAsync(popCt).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                // Expected on Disconnect — token cancelled.
            }
            catch (Exception ex)
            {
                _log?.LogError(ex, "PopulatePlaceholdersAsync threw (source={Source}).", source);
            }
            finally
            {
                Interlocked.Exchange(ref _populationInFlight, 0);
            }
        });
    }

    public void Disconnect()
    {
        if (!_connected) return;

        try
        {
            // Unsubscribe from BucketCrawler BEFORE cancelling
            // PopulatePlaceholdersAsync — otherwise a tick that fires
            // during teardown could call TriggerPopulation with a
            // disposed-by-Disconnect token.
            try
            {
                if (_crawler is not null)
                    _crawler.MetadataCrawlComplete -= OnMetadataCrawlComplete;
            }
            catch { /* best-effort */ }

            try { _populationCts?.Cancel(); } catch { /* best-effort */ }

            // Stop the new-file watcher before disconnecting cfapi — the
            // upload path touches SafeFileHandles that are about to become
            // invalid when the sync root disconnects.
            try { _watcherCts?.Cancel(); } catch { /* best-effort */ }
            try
            {
                if (_newFileWatcher is not null)
                {
                    _newFileWatcher.EnableRaisingEvents = false;
                    _newFileWatcher.Created -= OnNewFileObserved;
                    _newFileWatcher.Changed -= OnNewFileObserved;
                    _newFileWatcher.Renamed -= OnNewFileRenamed;
                    _newFileWatcher.Error -= OnNewFileWatcherError;
                    _newFileWatcher.Dispose();
                }
            }
            catch { /* best-effort */ }

            // The cfapi disconnect comes after the watcher and population are stopped, but upload
            // tasks already running are not awaited.
            var hr = CldApi.CfDisconnectSyncRoot(_conn);
            if (hr < 0)
            {
                _log?.LogWarning(
                    "CfDisconnectSyncRoot returned HRESULT 0x{Hr:X8}.", hr);
            }
        }
        finally
        {
            _connected = false;
            // The pin and delegate roots are released only after CfDisconnectSyncRoot has
            // returned, so no callback can arrive through a freed function pointer.
            if (_callbackTableHandle.IsAllocated) _callbackTableHandle.Free();
            _callbackTable = null;
            _delegateRoots = null;
            // Pending FETCH_DATA tasks see cancellation and report a fetch error. Their own
            // finally then removes nothing, because the registry is already cleared.
            _inflight.CancelAll();
            try { _populationCts?.Dispose(); } catch { /* best-effort */ }
            _populationCts = null;
            try { _watcherCts?.Dispose(); } catch { /* best-effort */ }
            _watcherCts = null;
            _newFileWatcher = null;
            // Paths waiting for debounce are discarded and are not uploaded by this connection.
            _pendingWatcherFiles.Clear();
        }
    }

    public void Dispose() => Disconnect();

    // -------- callback handlers -----------------------------------------
    //
    // All real work happens on background tasks: cldflt's callback contract
    // expects the callback to return promptly so the calling thread can
    // unblock. Each handler reads what it needs from the callback info,
    // schedules async work, and returns. The async work calls
    // CfTransferData / CfTransferPlaceholders / etc. per the API contract.

    private void OnFetchData(
        ref CF_CALLBACK_INFO info,
        ref CF_CALLBACK_PARAMETERS p)
    {
        string normalizedPath = ToSyncRootRelative(MarshalPwsz(info.NormalizedPath));
        var s3Key = ResolveS3Key(in info, normalizedPath);
        long requiredOffset = p.FetchData.RequiredFileOffset;
        long requiredLength = p.FetchData.RequiredLength;
        // TransferKey identifies this fetch to CANCEL_FETCH_DATA. The token is registered before
        // the task starts so an immediate cancel still finds it.
        long transferKey = info.TransferKey;
        uint flags = p.FetchData.Flags;

        // Snapshot the parts of the callback info needed for the async
        // transfer; the callback's own arguments don't survive past our
        // return.
        var conn = _conn;
        // CF_CALLBACK_INFO is a struct, so this copy keeps connection key, transfer key and
        // request key usable after the ref arguments go out of scope. Pointer fields inside it are
        // not re-read by the task, except through the cfapi calls.
        var infoCopy = info;

        // Diagnostic logging — log at INFO before
        // the streamer task is spawned, so every FETCH_DATA that reaches
        // the provider leaves a provider-side breadcrumb.
        _log?.LogInformation(
            "FETCH_DATA: key='{Key}' range=[{Offset},{Length}) flags=0x{Flags:X} transferKey={TransferKey} path='{Path}'",
            s3Key, requiredOffset, requiredLength, flags, transferKey, normalizedPath);

        var cts = new CancellationTokenSource();
        _inflight.Add(transferKey, cts);

        _ = Task.Run(async () =>
        {
            long delivered = 0;
            try
            {
                delivered = await StreamRangeAsync(
                    conn, infoCopy, s3Key, requiredOffset, requiredLength, cts.Token);
                _log?.LogInformation(
                    "FETCH_DATA: completed key='{Key}' delivered={Delivered}/{Requested} transferKey={TransferKey}",
                    s3Key, delivered, requiredLength, transferKey);
            }
            catch (OperationCanceledException)
            {
                _log?.LogInformation(
                    "FETCH_DATA: cancelled key='{Key}' delivered={Delivered}/{Requested} transferKey={TransferKey}",
                    s3Key, delivered, requiredLength, transferKey);
                try
                {
                    // A cancelled fetch still reports an error status to cfapi, which ends the
                    // transfer even if some pages were already delivered.
                    S3CloudFilesPlaceholders.CfReportFetchError(
                        conn, in infoCopy, -1073282656);
                }
                catch { /* best-effort */ }
            }
            catch (OfflineException)
            {
                _log?.LogWarning(
                    "FETCH_DATA: offline key='{Key}' transferKey={TransferKey}",
                    s3Key, transferKey);
                try
                {
                    // STATUS_NETWORK_UNREACHABLE
                    S3CloudFilesPlaceholders.CfReportFetchError(
                        conn, in infoCopy, -1073741252);
                }
                catch { /* best-effort */ }
            }
            catch (Exception ex)
            {
                _log?.LogError(ex,
                    "FETCH_DATA failed for key='{Key}' transferKey={TransferKey} delivered={Delivered}/{Requested}",
                    s3Key, transferKey, delivered, requiredLength);
                try
                {
                    // STATUS_UNSUCCESSFUL
                    S3CloudFilesPlaceholders.CfReportFetchError(
                        conn, in infoCopy, -1073741823);
                }
                catch { /* best-effort */ }
            }
            finally
            {
                // The entry is removed before the token source is disposed, so a later Cancel for
                // this key finds nothing instead of a disposed source.
                _inflight.Remove(transferKey);
                cts.Dispose();
            }
        });
    }

    /// <summary>
    /// Streams <paramref name="length"/> bytes from S3 in 4 MiB chunks and
    /// CfTransferData's each page to the caller's <paramref name="info"/>
    /// session. Used by both full-file and range fetches. Walks the chunk
    /// cache per page so warm chunks land without any S3 round trip; cold
    /// chunks are pulled from S3 on demand by the cache.
    /// </summary>
    private async Task<long> StreamRangeAsync(
        CF_CONNECTION_KEY conn,
        CF_CALLBACK_INFO info,
        string s3Key,
        long offset,
        long length,
        CancellationToken ct)
    {
        var inode = await _meta.TryGetAsync(s3Key, ct).ConfigureAwait(false);
        var etag = inode?.Etag ?? string.Empty;
        // The empty etag is still passed on. What the chunk cache does with it depends on that
        // cache.
        if (inode is null)
        {
            // Warn loudly when a FETCH_DATA arrives for a key with no
            // metadata-cache entry: the chunk cache is then queried with
            // an empty etag, and without this line the failure mode looks
            // like a silent data miss.
            _log?.LogWarning(
                "StreamRangeAsync: no inode in metadata cache for '{Key}' — chunk cache will be queried with empty etag.",
                s3Key);
        }

        // Rent may return a larger array than requested, but only the first page bytes are ever
        // filled or transferred.
        var buffer = ArrayPool<byte>.Shared.Rent(TransferPageBytes);
        var pin = GCHandle.Alloc(buffer, GCHandleType.Pinned);
        long totalDelivered = 0;
        try
        {
            var bufPtr = pin.AddrOfPinnedObject();
            long remaining = length;
            long cursor = offset;
            int pageIndex = 0;
            while (remaining > 0)
            {
                ct.ThrowIfCancellationRequested();

                // Each page is at most 4 MiB. A 10 MiB request from offset 0 is sent as 4, 4 and 2
                // MiB transfers at offsets 0, 4 Mi and 8 Mi.
                int page = (int)Math.Min((long)TransferPageBytes, remaining);
                // The chunk cache writes straight into the pinned buffer by address, which is why
                // the pooled array is pinned for the whole loop and not just per call.
                int read = await _chunks.ReadAsync(s3Key, etag, cursor, page, bufPtr, ct).ConfigureAwait(false);
                // A zero or negative read throws, so the caller reports a fetch error for the range
                // that cannot be delivered.
                if (read <= 0)
                {
                    // Cache miss + S3 returned nothing — stop and fail
                    // the fetch, logged so we can find the truncation
                    // later.
                    _log?.LogWarning(
                        "StreamRangeAsync: ChunkCache.ReadAsync returned {Read} bytes for key='{Key}' offset={Offset} requested={Requested} — stopping early after {Delivered} delivered.",
                        read, s3Key, cursor, page, totalDelivered);
                    throw new IOException($"No bytes for '{s3Key}' at offset {cursor}; {totalDelivered} of {length} delivered.");
                }

                // The offset passed is the absolute file offset (cursor), not an offset within the
                // requested range.
                S3CloudFilesPlaceholders.CfTransferData(conn, in info, bufPtr, cursor, read, 0);
                // Per-page DEBUG (not INFO) — a 1 GiB FETCH_DATA produces
                // 256 of these lines; INFO floods event-log review on a
                // chatty provider. The aggregate "completed key= delivered=/"
                // INFO line emitted by the caller still gives operators the
                // top-level signal, and this DEBUG line is there for when
                // someone is actually chasing a per-page issue.
                _log?.LogDebug(
                    "TRANSFER_DATA: key='{Key}' page={Page} offset={Offset} length={Length}",
                    s3Key, pageIndex, cursor, read);

                cursor += read;
                remaining -= read;
                totalDelivered += read;
                pageIndex++;
            }
        }
        finally
        {
            // Unpinning happens before the array returns to the pool, since a pooled array must
            // not stay pinned while another renter uses it.
            if (pin.IsAllocated) pin.Free();
            ArrayPool<byte>.Shared.Return(buffer);
        }

        return totalDelivered;
    }

    private void OnFetchPlaceholders(
        ref CF_CALLBACK_INFO info,
        ref CF_CALLBACK_PARAMETERS p)
    {
        // Capture the requested directory's user-space path. Convert to
        // S3 prefix, list children, then CfTransferPlaceholders each
        // with a fully-populated CF_PLACEHOLDER_CREATE_INFO.
        string normalizedPath = ToSyncRootRelative(MarshalPwsz(info.NormalizedPath));
        // Directory-shaped paths end with '\\' typically; KeyMapper handles.
        string parentKey = _keys.ToRemoteKey(normalizedPath);

        var conn = _conn;
        var infoCopy = info;
        _ = Task.Run(async () =>
        {
            try
            {
                await TransferChildrenAsync(conn, infoCopy, parentKey);
            }
            catch (Exception ex)
            {
                _log?.LogError(ex, "FETCH_PLACEHOLDERS failed for {Key}", parentKey);
                // Tell cldflt we're done — an empty CfTransferPlaceholders
                // is the canonical "no children" reply.
                try
                {
                    S3CloudFilesPlaceholders.CfTransferPlaceholders(
                        conn, in infoCopy,
                        IntPtr.Zero, 0, 0,
                        CF_OPERATION_TRANSFER_PLACEHOLDERS_FLAGS.STOP_ON_ERROR |
                        CF_OPERATION_TRANSFER_PLACEHOLDERS_FLAGS.DISABLE_ON_DEMAND_POPULATION);
                }
                catch { /* best-effort */ }
            }
        });
    }

    private async Task TransferChildrenAsync(
        CF_CONNECTION_KEY conn,
        CF_CALLBACK_INFO info,
        string parentKey)
    {
        // Direct-children query: same parent prefix as a non-recursive ls.
        // Folder paths may arrive with or without trailing slash; we
        // ensure exactly one before querying.
        var prefix = string.IsNullOrEmpty(parentKey) ? string.Empty : parentKey.TrimEnd('/') + "/";
        // A null result and an empty list both get the same empty transfer, which tells cldflt the
        // folder has no children.
        var children = await _meta.ListChildrenAsync(prefix);
        if (children is null || children.Count == 0)
        {
            S3CloudFilesPlaceholders.CfTransferPlaceholders(
                conn, in info, IntPtr.Zero, 0, 0,
                CF_OPERATION_TRANSFER_PLACEHOLDERS_FLAGS.STOP_ON_ERROR |
                CF_OPERATION_TRANSFER_PLACEHOLDERS_FLAGS.DISABLE_ON_DEMAND_POPULATION);
            return;
        }

        // Build CF_PLACEHOLDER_CREATE_INFO[] — managed, pinned while the
        // call is in flight. The identity buffers must stay pinned until
        // CfTransferPlaceholders returns.
        var createInfos = new CF_PLACEHOLDER_CREATE_INFO[children.Count];
        // Identity pins are kept in a list so the finally can release every one, including those
        // allocated before an exception partway through the loop.
        var identityPins = new List<GCHandle>(children.Count * 2);
        GCHandle pinnedArr = default;
        try
        {
            for (int i = 0; i < children.Count; i++)
            {
                var c = children[i];

                var idBytes = Encoding.Unicode.GetBytes(c.Key ?? string.Empty);
                var idPin = GCHandle.Alloc(idBytes, GCHandleType.Pinned);
                identityPins.Add(idPin);

                var relNameStr = c.Name ?? string.Empty;

                // RelativeFileName is a pointer field: allocate the name
                // with StringToCoTaskMemUni and free it once the transfer
                // call has returned.
                IntPtr relNameH = Marshal.StringToCoTaskMemUni(relNameStr);

                createInfos[i] = new CF_PLACEHOLDER_CREATE_INFO
                {
                    RelativeFileName = relNameH,
                    FileIdentity = idPin.AddrOfPinnedObject(),
                    FileIdentityLength = (uint)idBytes.Length,
                    FsMetadata = BuildFsMetadata(c),
                    Flags = CF_PLACEHOLDER_CREATE_FLAGS.DISABLE_ON_DEMAND_POPULATION |
                            CF_PLACEHOLDER_CREATE_FLAGS.MARK_IN_SYNC,
                };
            }

            // Pin the array for the call.
            pinnedArr = GCHandle.Alloc(createInfos, GCHandleType.Pinned);
            // The total count equals the batch count, so this single call delivers the complete
            // listing.
            S3CloudFilesPlaceholders.CfTransferPlaceholders(
                conn, in info,
                pinnedArr.AddrOfPinnedObject(), (uint)createInfos.Length,
                createInfos.Length,
                CF_OPERATION_TRANSFER_PLACEHOLDERS_FLAGS.STOP_ON_ERROR |
                CF_OPERATION_TRANSFER_PLACEHOLDERS_FLAGS.DISABLE_ON_DEMAND_POPULATION);

            // Free CoTask file-name buffers.
            for (int i = 0; i < createInfos.Length; i++)
            {
                if (createInfos[i].RelativeFileName != IntPtr.Zero)
                    Marshal.FreeCoTaskMem(createInfos[i].RelativeFileName);
            }
        }
        finally
        {
            if (pinnedArr.IsAllocated) pinnedArr.Free();
            foreach (var pin in identityPins) if (pin.IsAllocated) pin.Free();
        }
    }

    private void OnCancelFetchData(
        ref CF_CALLBACK_INFO info,
        ref CF_CALLBACK_PARAMETERS p)
    {
        // Idempotent — Cancel on an unknown TransferKey is a no-op (the
        // matching FETCH_DATA's task may already have completed).
        _inflight.Cancel(info.TransferKey);
    }

    private void OnNotifyDehydrate(
        ref CF_CALLBACK_INFO info,
        ref CF_CALLBACK_PARAMETERS p)
    {
        // Default: allow dehydration.
        try
        {
            // Every dehydration is allowed. Local cached bytes are dropped without checking
            // whether they were uploaded.
            S3CloudFilesPlaceholders.CfAck(
                _conn, in info,
                CF_OPERATION_TYPE.ACK_DEHYDRATE, 0);
        }
        catch { /* best-effort */ }
    }

    /// <summary>
    /// NOTIFY_DELETE — file or folder is being deleted from the sync root.
    /// When soft delete is enabled, files are routed through
    /// <see cref="SoftDeleteService.MoveToTrashAsync"/> into the recycle
    /// bin; otherwise the object is deleted from the bucket. Either way
    /// the metadata-cache row is dropped and the key marked negative.
    /// </summary>
    private void OnNotifyDelete(
        ref CF_CALLBACK_INFO info,
        ref CF_CALLBACK_PARAMETERS p)
    {
        var normalizedPath = ToSyncRootRelative(MarshalPwsz(info.NormalizedPath));
        var s3Key = ResolveS3Key(in info, normalizedPath);
        var conn = _conn;
        var infoCopy = info;
        _ = Task.Run(async () =>
        {
            int ackStatus = 0;
            try
            {
                // ReadOnly hard-block. The agent is supposed to be
                // restore-only — never PUT/DELETE/RENAME. Tell cfapi the
                // request was rejected before doing any I/O, with
                // STATUS_ACCESS_DENIED (-1073741790).
                if (_opts.ReadOnly)
                {
                    // Returning inside try still runs the finally, so cfapi gets this status
                    // through ACK_DELETE before any S3 or cache I/O.
                    ackStatus = -1073741790;
                    return;
                }

                // Folders: we can't delete a synthesized prefix (no actual
                // S3 object) — we just drop the metadata-cache row.
                var inode = await _meta.TryGetAsync(s3Key).ConfigureAwait(false);
                // Only files hit the delete
                // path. Synthetic prefixes have no real backing object.
                if (inode is not null && !inode.IsDirectory && !inode.IsSyntheticPrefix)
                {
                    if (_softDelete.IsEnabled)
                    {
                        await _softDelete.MoveToTrashAsync(s3Key, inode.Size).ConfigureAwait(false);
                        _log?.LogInformation("NOTIFY_DELETE: soft-deleted {Key} (recycle bin).", s3Key);
                    }
                    else
                    {
                        await _s3.DeleteObjectAsync(_opts.Bucket, s3Key).ConfigureAwait(false);
                        _log?.LogInformation("NOTIFY_DELETE: removed {Key}", s3Key);
                    }
                }
                // The row is deleted and the key marked negative even when nothing existed in S3.
                // Later lookups then treat the key as known-absent instead of refetching it.
                await _meta.DeleteAsync(s3Key).ConfigureAwait(false);
                await _meta.MarkNegativeAsync(s3Key).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _log?.LogError(ex, "NOTIFY_DELETE failed for {Key}", s3Key);
                ackStatus = -1073741823; // STATUS_UNSUCCESSFUL
            }
            finally
            {
                // Every path acks exactly once, from this finally. An ack of 0 lets the delete
                // proceed, and a negative status makes cfapi fail it.
                try { S3CloudFilesPlaceholders.CfAck(conn, in infoCopy, CF_OPERATION_TYPE.ACK_DELETE, ackStatus); }
                catch { /* best-effort */ }
            }
        });
    }

    private void OnNotifyRename(
        ref CF_CALLBACK_INFO info,
        ref CF_CALLBACK_PARAMETERS p)
    {
        var srcPath = ToSyncRootRelative(MarshalPwsz(info.NormalizedPath));
        var srcKey = ResolveS3Key(in info, srcPath);
        var dstPath = ToSyncRootRelative(MarshalPwsz(p.NotifyRename.TargetPath));
        // The destination has no placeholder identity yet, so its key always comes from path
        // mapping.
        var dstKey = _keys.ToRemoteKey(dstPath);
        bool targetInScope = (p.NotifyRename.Flags & 0x4) != 0; // CF_CALLBACK_RENAME_FLAG_TARGET_IN_SCOPE

        var conn = _conn;
        var infoCopy = info;
        _ = Task.Run(async () =>
        {
            int ackStatus = 0;
            try
            {
                // ReadOnly hard-block: no rename ever hits the bucket via
                // this path. Mirrors the OnNotifyDelete guard above
                // (STATUS_ACCESS_DENIED).
                if (_opts.ReadOnly)
                {
                    ackStatus = -1073741790;
                    return;
                }

                // An empty key on either side would target the bucket root. The rename is refused
                // with STATUS_UNSUCCESSFUL rather than copying to or deleting such a key.
                if (string.IsNullOrEmpty(srcKey) || string.IsNullOrEmpty(dstKey))
                {
                    ackStatus = -1073741823; // STATUS_UNSUCCESSFUL
                    return;
                }

                // S3 rename = copy + delete (no native rename verb).
                // Only the single-object file case is handled here.
                var srcInode = await _meta.TryGetAsync(srcKey).ConfigureAwait(false);
                // A folder's children are not moved here, so a folder renamed or moved within the
                // sync root is refused, as the Dokan backend does, instead of being acked while the
                // bucket keeps the old prefix.
                if (targetInScope && srcInode is not null && (srcInode.IsDirectory || srcInode.IsSyntheticPrefix))
                {
                    ackStatus = -1073741822; // STATUS_NOT_IMPLEMENTED
                    return;
                }
                // Refuse to rename synthetic
                // prefixes — the source has no real S3 object, so CopyObject
                // would fail with NoSuchKey.
                if (srcInode is not null && !srcInode.IsDirectory && !srcInode.IsSyntheticPrefix)
                {
                    // The order is copy, then write the destination row, then delete the source.
                    // If the delete throws, both objects remain, the source row is kept, and the
                    // rename is acked as failed.
                    await _s3.CopyObjectAsync(_opts.Bucket, srcKey, _opts.Bucket, dstKey).ConfigureAwait(false);
                    var dstInode = new InodeRecord
                    {
                        Key = dstKey,
                        ParentPrefix = _keys.ParentPrefixOf(dstKey),
                        Name = _keys.NameOf(dstKey),
                        IsDirectory = false,
                        Size = srcInode.Size,
                        Etag = srcInode.Etag,
                        ContentType = srcInode.ContentType,
                        LastModifiedUtc = DateTime.UtcNow,
                        CreationTimeUtc = srcInode.CreationTimeUtc,
                        UserMetadata = srcInode.UserMetadata,
                        LastSyncedUtc = DateTime.UtcNow,
                    };
                    await _meta.UpsertAsync(dstInode).ConfigureAwait(false);
                    // The destination key may have been marked negative by an earlier delete.
                    // Clearing it lets lookups see the new row.
                    await _meta.ClearNegativeAsync(dstKey).ConfigureAwait(false);
                    await _s3.DeleteObjectAsync(_opts.Bucket, srcKey).ConfigureAwait(false);
                }
                // These lines also run for unknown keys and for folders moved out of the sync root,
                // which touch no S3 object. Their source row is dropped, and the rename is still
                // acked as success.
                await _meta.DeleteAsync(srcKey).ConfigureAwait(false);
                await _meta.MarkNegativeAsync(srcKey).ConfigureAwait(false);
                _log?.LogInformation("NOTIFY_RENAME: {Src} -> {Dst}", srcKey, dstKey);
            }
            catch (Exception ex)
            {
                _log?.LogError(ex, "NOTIFY_RENAME failed for {Src} -> {Dst}", srcKey, dstKey);
                ackStatus = -1073741823; // STATUS_UNSUCCESSFUL
            }
            finally
            {
                try { S3CloudFilesPlaceholders.CfAck(conn, in infoCopy, CF_OPERATION_TYPE.ACK_RENAME, ackStatus); }
                catch { /* best-effort */ }
            }
        });
    }

    private void OnNotifyFileOpenCompletion(
        ref CF_CALLBACK_INFO info,
        ref CF_CALLBACK_PARAMETERS p)
    {
        // Nothing to do on open completion.
    }

    private void OnNotifyFileCloseCompletion(
        ref CF_CALLBACK_INFO info,
        ref CF_CALLBACK_PARAMETERS p)
    {
        // FileCloseCompletion flagged DELETED has no actionable meaning
        // for us — the file is already gone from the user's perspective
        // and our OnNotifyDelete handler handles the cleanup.
        if ((p.CloseCompletion.Flags & CF_CALLBACK_CLOSE_COMPLETION_FLAGS.DELETED) != 0)
            return;

        // Read-only mount means there's nothing to write back.
        if (_opts.ReadOnly)
            return;

        // Write-back path. cldflt fires this after EVERY close on a
        // placeholder, even when nothing was modified — UploadIfModifiedAsync
        // short-circuits when the placeholder reports no modified data.
        var normalizedPath = ToSyncRootRelative(MarshalPwsz(info.NormalizedPath));
        var s3Key = ResolveS3Key(in info, normalizedPath);
        _log?.LogInformation(
            "NOTIFY_FILE_CLOSE_COMPLETION: key='{Key}' path='{Path}'",
            s3Key, normalizedPath);

        // Skip if a prior close-completion is still mid-upload for this
        // key. Re-entrancy is possible when the user saves twice in
        // quick succession.
        if (!_uploadsInFlight.TryAdd(s3Key, 0))
        {
            _log?.LogDebug(
                "OnNotifyFileCloseCompletion: '{Key}' already has an upload in flight; skipping re-entrant close.",
                s3Key);
            return;
        }

        // Backoff gate: if a prior write-back failed, hold this close-callback
        // off until the cooldown elapses. The user edit stays on disk as a
        // dirty placeholder; the next close attempt past the cooldown will
        // try again automatically.
        if (_writeBackBackoff.TryGetValue(s3Key, out var wbState) &&
            DateTime.UtcNow < wbState.NextEligibleUtc)
        {
            var waitFor = wbState.NextEligibleUtc - DateTime.UtcNow;
            _log?.LogDebug(
                "OnNotifyFileCloseCompletion: '{Key}' is in write-back cooldown for {Wait}; skipping (failures={Failures}).",
                s3Key, waitFor, wbState.ConsecutiveFailures);
            // The in-flight slot was claimed a few lines above. It has to be released on this
            // early return, or every later close for this key would be skipped as re-entrant.
            _uploadsInFlight.TryRemove(s3Key, out _);
            return;
        }

        // Fire-and-forget upload — write-back can't gate the close
        // callback, which Explorer is waiting on.
        _ = Task.Run(async () =>
        {
            try
            {
                await UploadIfModifiedAsync(normalizedPath, s3Key).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _log?.LogError(ex, "Write-back failed for {Key}", s3Key);
            }
            finally
            {
                _uploadsInFlight.TryRemove(s3Key, out _);
            }
        });
    }

    private async Task UploadIfModifiedAsync(string normalizedPath, string s3Key)
    {
        // Convert UserSpacePath → absolute live path for FileStream.
        // normalizedPath starts with a leading '\' (sync-root-relative).
        var fullPath = Path.Combine(_opts.SyncRootPath, (normalizedPath ?? string.Empty).TrimStart('\\'));
        // A missing file means it was deleted or renamed after close, so there is nothing to
        // upload.
        if (!File.Exists(fullPath))
        {
            _log?.LogDebug(
                "UploadIfModifiedAsync: '{Path}' no longer exists; skipping.", fullPath);
            return;
        }

        FileStream fs;
        try
        {
            // Shared read so other readers and writers aren't blocked
            // while we upload.
            fs = new FileStream(
                fullPath,
                FileMode.Open,
                FileAccess.Read,
                FileShare.ReadWrite,
                bufferSize: 4096,
                FileOptions.Asynchronous);
        }
        catch (FileNotFoundException) { return; }
        catch (UnauthorizedAccessException uex)
        {
            _log?.LogWarning(
                "UploadIfModifiedAsync: can't open '{Path}' for read: {Msg}",
                fullPath, uex.Message);
            return;
        }

        try
        {
            // Defensive: skip if the FS handle is somehow invalid (e.g.
            // the sync root got disconnected mid-write-back).
            var handle = fs.SafeFileHandle;
            if (handle is null || handle.IsInvalid || handle.IsClosed)
            {
                _log?.LogWarning(
                    "UploadIfModifiedAsync: '{Key}' has invalid SafeFileHandle (Invalid={Invalid}, Closed={Closed}); skipping upload.",
                    s3Key, handle?.IsInvalid, handle?.IsClosed);
                return;
            }

            // Detect whether the on-disk file was modified while the
            // placeholder was open. TryGetModifiedDataSize reads the
            // placeholder's standard info, whose modified-data size is 0
            // for a clean placeholder and > 0 for an edited one.
            bool isPlaceholder = TryGetModifiedDataSize(handle, out long modifiedDataSize);
            long fileSize = fs.Length;

            // A regular NTFS file (isPlaceholder false) is always uploaded, because there is no
            // modified-data counter to tell whether it changed.
            if (isPlaceholder && modifiedDataSize == 0)
            {
                _log?.LogDebug(
                    "UploadIfModifiedAsync: '{Key}' has no local modifications; skipping.",
                    s3Key);
                return;
            }

            if (isPlaceholder)
            {
                _log?.LogInformation(
                    "UploadIfModifiedAsync: '{Key}' placeholder modified ({Modified} bytes dirty / {Total} total); uploading.",
                    s3Key, modifiedDataSize, fileSize);
            }
            else
            {
                _log?.LogInformation(
                    "UploadIfModifiedAsync: '{Key}' is a non-placeholder local file ({Total} bytes); uploading as-is. Local file will remain a regular file (no dehydration support until CfConvertToPlaceholder is wired).",
                    s3Key, fileSize);
            }

            // Upload full file (streaming PUT — no seek needed beyond
            // the initial 0). Even when only a slice was modified,
            // S3's PUT semantics are full-object replacement, so we
            // send the whole file.
            fs.Position = 0;
            PutObjectResponse putResult;
            try
            {
                putResult = await _s3.PutObjectAsync(
                    _opts.Bucket, s3Key, fs,
                    contentType: null, userMetadata: null).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Only PUT failures arm the cooldown. Failures from the cache upsert or the
                // in-sync call below surface as exceptions to the caller's catch and leave no
                // backoff entry.
                RegisterWriteBackFailure(s3Key);
                _log?.LogError(ex,
                    "S3 PUT failed for '{Key}'; placeholder remains modified, retry held off per cooldown (failures={Failures}).",
                    s3Key,
                    _writeBackBackoff.TryGetValue(s3Key, out var s) ? s.ConsecutiveFailures : 0);
                return;
            }
            // Successful upload — clear any backoff state for this key.
            _writeBackBackoff.TryRemove(s3Key, out _);

            // Grab the new etag and refresh inode cache.
            var newEtag = (putResult?.ETag ?? string.Empty).Trim('"');

            var inode = await _meta.TryGetAsync(s3Key, default).ConfigureAwait(false);
            if (inode is null)
            {
                inode = new InodeRecord
                {
                    Key = s3Key,
                    ParentPrefix = _keys.ParentPrefixOf(s3Key),
                    Name = _keys.NameOf(s3Key),
                    IsDirectory = false,
                };
            }
            inode.Etag = newEtag;
            inode.Size = fileSize;
            inode.LastModifiedUtc = DateTime.UtcNow;
            inode.LastSyncedUtc = DateTime.UtcNow;
            inode.Dirty = false;
            await _meta.UpsertAsync(inode, default).ConfigureAwait(false);

            // Mark the in-sync state on the placeholder. Without this,
            // Explorer's sync-status icon stays on the dirty-arrow even
            // after a successful S3 PUT.
            if (isPlaceholder && !handle.IsInvalid && !handle.IsClosed)
            {
                long usn = 0;
                var hr = CldApi.CfSetInSyncState(
                    handle,
                    CF_IN_SYNC_STATE.IN_SYNC,
                    CF_SET_IN_SYNC_FLAGS.NONE,
                    ref usn);
                if (hr < 0)
                {
                    _log?.LogWarning(
                        "CfSetInSyncState failed for '{Key}' (HRESULT 0x{Hr:X8}); icon may stay as arrows until next refresh.",
                        s3Key, hr);
                }
            }

            _log?.LogInformation(
                "Write-back complete for '{Key}' (etag={Etag}, size={Size}, placeholder={Placeholder}).",
                s3Key, newEtag, fileSize, isPlaceholder);
        }
        finally
        {
            fs.Dispose();
        }
    }

    /// <summary>
    /// Uses CfGetPlaceholderInfo (standard info) to learn how many bytes
    /// inside the placeholder have been modified. Returns false if the
    /// file isn't a cfapi placeholder (regular NTFS file) or the query
    /// fails.
    /// </summary>
    private bool TryGetModifiedDataSize(SafeFileHandle handle, out long modifiedDataSize)
    {
        modifiedDataSize = 0;
        // A fixed 4096-byte buffer holds CF_PLACEHOLDER_STANDARD_INFO plus its variable-length
        // file identity. The identity is a UTF-16 S3 key, so keys long enough to overflow it make
        // the query fail, and the file is then treated as a non-placeholder.
        IntPtr bufPtr = Marshal.AllocHGlobal(4096);
        try
        {
            int hr = CldApi.CfGetPlaceholderInfo(
                handle,
                CF_PLACEHOLDER_INFO_CLASS.Standard,
                bufPtr,
                Convert.ToUInt32(4096),
                out _);

            // Any failing HRESULT is treated as "not a placeholder". Callers then upload
            // unconditionally, without checking modified data.
            if (hr < 0)
            {
                // Not a placeholder (or some other failure) — caller
                // falls through to non-placeholder upload path.
                _log?.LogDebug(
                    "CfGetPlaceholderInfo failed: HRESULT 0x{Hr:X8}.", hr);
                return false;
            }

            // Only the fixed struct header is read back. The identity bytes that follow it in the
            // buffer are ignored.
            var info = Marshal.PtrToStructure<CF_PLACEHOLDER_STANDARD_INFO>(bufPtr);
            modifiedDataSize = info.ModifiedDataSize;
            return true;
        }
        finally
        {
            Marshal.FreeHGlobal(bufPtr);
        }
    }

    /// <summary>
    /// Records a failed write-back for <paramref name="s3Key"/> and pushes
    /// its next eligible attempt out along <see cref="WriteBackBackoffSchedule"/>.
    /// </summary>
    private void RegisterWriteBackFailure(string s3Key)
    {
        // The add path and the update path must agree on step one. A first failure always waits
        // WriteBackBackoffSchedule[0] (5 s), which is the same value the update formula would give
        // for ConsecutiveFailures = 1.
        _writeBackBackoff.AddOrUpdate(
            s3Key,
            _ => new WriteBackBackoff
            {
                ConsecutiveFailures = 1,
                NextEligibleUtc = DateTime.UtcNow + WriteBackBackoffSchedule[0],
            },
            (_, existing) =>
            {
                existing.ConsecutiveFailures++;
                // ConsecutiveFailures has already been incremented, so the index is failures minus
                // one, capped at the last slot. The second failure waits 15 s, the third 30 s, and
                // the sixth and every later one wait 120 s.
                var index = Math.Min(existing.ConsecutiveFailures - 1, WriteBackBackoffSchedule.Length - 1);
                existing.NextEligibleUtc = DateTime.UtcNow + WriteBackBackoffSchedule[index];
                return existing;
            });
    }

    // -------- helpers ---------------------------------------------------

    /// <summary>
    /// Walks the metadata cache breadth-first from the root and creates a
    /// cfapi placeholder for every direct child of every folder, so
    /// Explorer sees a populated tree without having to trigger
    /// FETCH_PLACEHOLDERS for each folder.
    /// </summary>
    private async Task PopulatePlaceholdersAsync(CancellationToken ct)
    {
        // Visited-set BFS. START with root; pull each parent prefix's
        // direct children from the metadata cache, create placeholders,
        // then enqueue each child directory's prefix.
        const string Root = "";
        // The visited set stops a folder from being listed twice when different listings report
        // the same prefix. Prefixes are normalized to end with exactly one "/" before insertion so
        // "a" and "a/" match.
        var visited = new HashSet<string>(StringComparer.Ordinal) { Root };
        var queue = new Queue<string>();
        queue.Enqueue(Root);
        int placeholdersCreated = 0;
        int foldersProcessed = 0;

        while (queue.Count > 0)
        {
            ct.ThrowIfCancellationRequested();
            var parentPrefix = queue.Dequeue();

            IReadOnlyList<InodeRecord> children;
            try
            {
                children = await _meta.ListChildrenAsync(parentPrefix, ct)
                    .ConfigureAwait(false);
            }
            catch (OperationCanceledException) { throw; }
            catch (Exception ex)
            {
                _log?.LogWarning(ex,
                    "PopulatePlaceholdersAsync: ListChildrenAsync('{Prefix}') failed: {Type}: {Msg}",
                    parentPrefix, ex.GetType().Name, ex.Message);
                // A failed listing skips that folder and everything below it, and the pass
                // continues with the rest of the queue.
                continue;
            }
            if (children is null || children.Count == 0) continue;

            var folderPath = BuildAbsoluteFolderPath(parentPrefix);
            var perFolderCount = CreatePlaceholdersInFolder(folderPath, children);
            placeholdersCreated += perFolderCount;
            foldersProcessed++;

            // Enqueue every directory child's prefix for the next sweep —
            // the queue pattern keeps each cldflt call cheap (~ms) and
            // lets cancellation respond at any granularity.
            foreach (var child in children)
            {
                if (!child.IsDirectory) continue;
                if (string.IsNullOrEmpty(child.Key)) continue;
                var childPrefix = child.Key.TrimEnd('/') + "/";
                if (visited.Add(childPrefix))
                {
                    queue.Enqueue(childPrefix);
                }
            }
        }

        _log?.LogInformation(
            "PopulatePlaceholdersAsync: created {Created} placeholders across {Folders} folders under {Path}.",
            placeholdersCreated, foldersProcessed, _opts.SyncRootPath);
    }

    /// <summary>
    /// Resolves the absolute NTFS path on disk for a given S3 key prefix.
    /// "" → sync-root root. "foo/bar/" → &lt;root&gt;\foo\bar (no trailing
    /// backslash); <see cref="CldApi.CfCreatePlaceholders"/> accepts this
    /// canonical form.
    /// </summary>
    private string BuildAbsoluteFolderPath(string parentPrefix)
    {
        // The root prefix is "". Any other prefix is trimmed of "/" and mapped, so "foo/bar/"
        // becomes <root>\foo\bar.
        if (string.IsNullOrEmpty(parentPrefix)) return _opts.SyncRootPath;
        var key = parentPrefix.TrimEnd('/');
        var rel = _keys.ToWindowsPath(key).TrimStart('\\');
        if (string.IsNullOrEmpty(rel)) return _opts.SyncRootPath;
        return Path.Combine(_opts.SyncRootPath, rel);
    }

    /// <summary>
    /// Creates placeholders for <paramref name="children"/> under
    /// <paramref name="baseDirectoryPath"/> in a single CfCreatePlaceholders
    /// call. Returns the number of entries cldflt reports as processed;
    /// entries that already exist are left as they are.
    /// </summary>
    private int CreatePlaceholdersInFolder(
        string baseDirectoryPath,
        IReadOnlyList<InodeRecord> children)
    {
        // 1. Build the placeholder-create array.
        var createInfos = new CF_PLACEHOLDER_CREATE_INFO[children.Count];
        // CoTaskMem names are freed in the finally by scanning createInfos, so entries never
        // filled stay IntPtr.Zero and are skipped.
        var pinnedHandles = new List<System.Runtime.InteropServices.GCHandle>(children.Count);
        try
        {
            for (int i = 0; i < children.Count; i++)
            {
                var c = children[i];
                var idBytes = Encoding.Unicode.GetBytes(c.Key ?? string.Empty);
                var idPin = System.Runtime.InteropServices.GCHandle.Alloc(
                    idBytes, System.Runtime.InteropServices.GCHandleType.Pinned);
                pinnedHandles.Add(idPin);

                var relNameH = System.Runtime.InteropServices.Marshal.StringToCoTaskMemUni(
                    c.Name ?? string.Empty);

                // Every placeholder is created in sync, so Explorer shows no pending upload for
                // bucket content. Directories also turn off on-demand population because this pass
                // fills their children directly.
                var flags = CF_PLACEHOLDER_CREATE_FLAGS.MARK_IN_SYNC;
                if (c.IsDirectory)
                    flags |= CF_PLACEHOLDER_CREATE_FLAGS.DISABLE_ON_DEMAND_POPULATION;

                createInfos[i] = new CF_PLACEHOLDER_CREATE_INFO
                {
                    RelativeFileName = relNameH,
                    FileIdentity = idPin.AddrOfPinnedObject(),
                    FileIdentityLength = (uint)idBytes.Length,
                    FsMetadata = BuildFsMetadata(c),
                    Flags = flags,
                };
            }

            // 2. Create them in one call.
            int hr = CldApi.CfCreatePlaceholders(
                baseDirectoryPath,
                createInfos,
                (uint)createInfos.Length,
                CF_CREATE_FLAGS.NONE,
                out uint processed);

            // A failing HRESULT does not stop the caller's walk. The returned processed count is
            // still added to the total.
            if (hr < 0)
            {
                _log?.LogWarning(
                    "CfCreatePlaceholders('{BaseDir}', count={Count}) returned HRESULT 0x{Hr:X8}; partial population.",
                    baseDirectoryPath, createInfos.Length, hr);
            }
            else if (processed < (uint)createInfos.Length)
            {
                _log?.LogInformation(
                    "CfCreatePlaceholders('{BaseDir}'): {Processed} of {Count} entries created; the rest pre-existed. If their server-side metadata changed since last mount, the local placeholder is stale until refresh.",
                    baseDirectoryPath, processed, createInfos.Length);
            }

            // Entries that already existed count as not processed, so the reported total covers
            // new placeholders only.
            return (int)processed;
        }
        finally
        {
            for (int i = 0; i < createInfos.Length; i++)
            {
                if (createInfos[i].RelativeFileName != IntPtr.Zero)
                    System.Runtime.InteropServices.Marshal.FreeCoTaskMem(createInfos[i].RelativeFileName);
            }
            foreach (var pin in pinnedHandles) if (pin.IsAllocated) pin.Free();
        }
    }

    /// <summary>
    /// Single-flight flag for population passes (1 while a
    /// PopulatePlaceholdersAsync run is in flight), so two passes never
    /// race their CfCreatePlaceholders calls on the same folders.
    /// </summary>
    private int _populationInFlight;

    /// <summary>
    /// Population cancellation token. Cancelled in
    /// <see cref="Disconnect"/>; PopulatePlaceholdersAsync checks it per
    /// folder. Created anew on each <see cref="Connect"/>.
    /// </summary>
    private CancellationTokenSource? _populationCts;

    /// <summary>
    /// Builds a CF_FS_METADATA struct from an InodeRecord. Uses the
    /// server-side LastModifiedUtc as the placeholder's file times (so
    /// Explorer's "Date modified" column shows real values immediately).
    /// </summary>
    private static CF_FS_METADATA BuildFsMetadata(InodeRecord r)
    {
        // A missing creation time falls back to the last-modified time, so both Explorer columns
        // are filled.
        long creation = (r.CreationTimeUtc ?? r.LastModifiedUtc).ToFileTimeUtc();
        long modified = r.LastModifiedUtc.ToFileTimeUtc();

        var basic = new FILE_BASIC_INFO
        {
            CreationTime = creation,
            LastAccessTime = modified,
            LastWriteTime = modified,
            ChangeTime = modified,
            // FILE_ATTRIBUTE_DIRECTORY = 0x10, FILE_ATTRIBUTE_NORMAL = 0x80
            FileAttributes = (uint)(r.IsDirectory ? 0x10 : 0x80),
        };

        return new CF_FS_METADATA
        {
            FileSize = r.IsDirectory ? 0 : r.Size,
            BasicInfo = basic,
        };
    }

    /// <summary>
    /// The identity is used while the placeholder still sits at its key's path. A rename or move
    /// leaves the identity holding the old key, so the path then gives the key.
    /// </summary>
    private string ResolveS3Key(in CF_CALLBACK_INFO info, string normalizedPath)
    {
        // The FileIdentity we passed at placeholder creation is the S3
        // key — use it when present and the placeholder has not moved.
        // Falls back to path-mapping otherwise.
        if (info.FileIdentity != IntPtr.Zero && info.FileIdentityLength > 0)
        {
            // The identity is the UTF-16 key bytes written by TransferChildrenAsync and
            // CreatePlaceholdersInFolder, so decoding with Encoding.Unicode reverses it exactly. A
            // key "a/b" arrives as 6 bytes.
            var bytes = new byte[info.FileIdentityLength];
            Marshal.Copy(info.FileIdentity, bytes, 0, bytes.Length);
            var identityKey = Encoding.Unicode.GetString(bytes);
            if (string.Equals(_keys.ToWindowsPath(identityKey), (normalizedPath ?? "\\").TrimEnd('\\'),
                    StringComparison.OrdinalIgnoreCase))
                return identityKey;
        }
        // Without an identity, or after a move, the key is derived from the path. A null path maps
        // to "\", the sync root.
        return _keys.ToRemoteKey(normalizedPath ?? "\\");
    }

    /// <summary>Reads a null-terminated UTF-16 buffer from unmanaged memory.</summary>
    private static string MarshalPwsz(IntPtr p)
    {
        return p != IntPtr.Zero ? (Marshal.PtrToStringUni(p) ?? string.Empty) : string.Empty;
    }

    /// <summary>
    /// cfapi gives callback paths from the volume root ("\Users\me\Drive\a.txt" for a sync root
    /// at C:\Users\me\Drive). The sync root's folder is cut off, so the rest is the
    /// sync-root-relative path ("\a.txt") that the key mapping and
    /// <see cref="UploadIfModifiedAsync"/> take. A path outside that folder is returned as it is.
    /// </summary>
    private string ToSyncRootRelative(string path)
    {
        var root = Path.GetFullPath(_opts.SyncRootPath);
        var folder = "\\" + root.Substring(Path.GetPathRoot(root)?.Length ?? 0).TrimEnd('\\', '/');
        if (folder.Length == 1 || !path.StartsWith(folder, StringComparison.OrdinalIgnoreCase)) return path;
        if (path.Length == folder.Length) return "\\";
        return path[folder.Length] == '\\' ? path.Substring(folder.Length) : path;
    }

    // -------- inflight cancel registry ---------------------------------
    //
    // Each in-flight FETCH_DATA holds a CancellationTokenSource in this
    // registry keyed by TransferKey; OnCancelFetchData finds it by
    // TransferKey and cancels.
    private sealed class ConcurrentInflight
    {
        private readonly object _gate = new();
        private readonly Dictionary<long, CancellationTokenSource> _byKey = new();

        public void Add(long key, CancellationTokenSource cts)
        {
            // Adding with an existing key overwrites the earlier source, which is then no longer
            // reachable through Cancel.
            lock (_gate) { _byKey[key] = cts; }
        }

        public void Remove(long key)
        {
            lock (_gate) { _byKey.Remove(key); }
        }

        public void Cancel(long key)
        {
            CancellationTokenSource? cts = null;
            // Cancel runs outside the lock so registered callbacks on the token cannot deadlock
            // with Add or Remove.
            lock (_gate) { _byKey.TryGetValue(key, out cts); }
            try { cts?.Cancel(); } catch { /* best-effort */ }
        }

        public void CancelAll()
        {
            CancellationTokenSource[] all;
            lock (_gate)
            {
                // The values are copied and the map cleared under the lock, then cancelled outside
                // it, for the same reason.
                all = _byKey.Values.ToArray();
                _byKey.Clear();
            }
            foreach (var c in all)
            {
                try { c.Cancel(); } catch { /* best-effort */ }
            }
        }
    }
}
