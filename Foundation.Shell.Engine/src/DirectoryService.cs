using System.Linq;
using Foundation.Shell.Contracts.V1.Directories;
using Foundation.Shell.Transport;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Foundation.Shell.Engine;

/// <summary>
/// Engine-side handler for the <c>directories.*</c> wire group.
///
/// <para>
/// <b>Two wire operations</b>: <c>directories.create</c> (one-shot,
/// synchronous-feeling) and <c>directories.open</c> (long-lived
/// subscription). They share no state and live on independent paths
/// inside this class - the open path goes through the per-path view
/// cache; create is a single <c>Directory.CreateDirectory</c> call.
/// </para>
///
/// <para>
/// <b>View cache for <c>directories.open</c></b>: views live in the
/// <see cref="Internal.DirectoryViewRegistry"/>, one per path. Subscribers
/// attach and detach; a released view stays in the registry's idle set so
/// the next open of the same path is a cache hit.
/// </para>
/// </summary>
public sealed class DirectoryService : IDisposable
{
    /// <summary>Entries per <c>SnapshotPage</c> wire event.</summary>
    private const int SnapshotPageSize = 200;

    private readonly Microsoft.Extensions.Logging.ILogger _log;
    private readonly Internal.DirectoryViewRegistry _registry;

    /// <param name="logger">Engine logger. Null-safe.</param>
    /// <param name="mounts">Mount registry handed to the view registry. May be null.</param>
    public DirectoryService(
        Microsoft.Extensions.Logging.ILogger<DirectoryService>? logger = null,
        MountManagerService? mounts = null)
    {
        _log = logger ?? NullLogger<DirectoryService>.Instance;
        // Passes 64 as the last argument to the view registry; its meaning is defined there.
        _registry = new Internal.DirectoryViewRegistry(mounts, _log, 64);
    }

    /// <summary>
    /// Subscription handler for <c>directories.open</c>. The handler
    /// registers with the engine's <see cref="NamedPipeServerTransport"/>;
    /// per request it looks up (or creates) the singleton view for the
    /// requested path, attaches the new subscriber, and returns the first
    /// snapshot page with the response so the client gets it without an
    /// extra round trip. Subsequent snapshot pages ride as event messages
    /// on the same subscription.
    /// </summary>
    public SubscriptionHandler OpenHandler() => HandleOpenAsync;

    /// <summary>
    /// Request handler for <c>directories.create</c>. Creates the directory
    /// (parents included) if it doesn't already exist. Idempotent. Returns
    /// the resulting directory's wire-level entry. Existing-non-directory
    /// at the path returns AlreadyExists.
    /// </summary>
    public RequestHandler CreateHandler() => HandleCreateAsync;

    /// <summary>Number of views with attached subscribers.</summary>
    public int LiveViewCount => _registry.LiveCount;

    /// <summary>Number of cached views without subscribers.</summary>
    public int IdleViewCount => _registry.IdleCount;

    public void Dispose()
    {
        _registry.Dispose();
    }

    // -------------------------------------------------------------------
    // directories.create
    // -------------------------------------------------------------------

    private static Task<RequestResult> HandleCreateAsync(
        RequestContext ctx,
        CancellationToken ct)
    {
        CreateDirectoryRequest? request;
        try { request = ctx.DeserializePayload<CreateDirectoryRequest>(); }
        catch (TransportException ex)
        {
            return Task.FromResult(RequestResult.Fail(ex.Code, ex.Message));
        }

        if (string.IsNullOrEmpty(request?.Path))
            return Task.FromResult(RequestResult.Fail("invalidArgument", "Path is required."));

        string path;
        try { path = Path.GetFullPath(request!.Path); }
        catch (Exception ex)
        {
            return Task.FromResult(RequestResult.Fail("invalidPath",
                "Invalid path: " + ex.Message));
        }

        // Checked first because creating over a file would fail with a less specific IO error; an
        // existing directory falls through and succeeds, which keeps the call idempotent.
        if (System.IO.File.Exists(path))
            return Task.FromResult(RequestResult.Fail("alreadyExists",
                "A file already exists at " + path + "; cannot create directory."));

        try
        {
            System.IO.Directory.CreateDirectory(path);
        }
        catch (UnauthorizedAccessException uEx)
        {
            return Task.FromResult(RequestResult.Fail("accessDenied", uEx.Message));
        }
        catch (IOException ioEx)
        {
            return Task.FromResult(RequestResult.Fail("ioError", ioEx.Message));
        }
        catch (Exception ex)
        {
            return Task.FromResult(RequestResult.Fail("internal", ex.Message));
        }

        Foundation.Shell.Contracts.V1.Common.FileEntry? entry;
        // Stat happens after creation, so a directory created concurrently or earlier still yields
        // its entry.
        try { entry = Internal.DirectoryView.TryBuildEntryStatic(path); }
        catch (Exception ex)
        {
            return Task.FromResult(RequestResult.Fail("ioError", ex.Message));
        }

        // A null entry means the stat failed even though creation succeeded; reported as ioError,
        // but the directory stays on disk.
        if (entry is null)
        {
            return Task.FromResult(RequestResult.Fail("ioError",
                "Created directory but failed to stat: " + path));
        }

        return Task.FromResult(RequestResult.Ok(
            new CreateDirectoryResponse(entry)));
    }

    // -------------------------------------------------------------------
    // directories.open
    // -------------------------------------------------------------------

    private async Task<SubscriptionResult> HandleOpenAsync(
        SubscriptionContext ctx,
        CancellationToken ct)
    {
        _log.LogTrace("directories.open: subscription={SubId}", ctx.SubscriptionId);
        OpenDirectoryRequest? request;
        try { request = ctx.DeserializePayload<OpenDirectoryRequest>(); }
        catch (TransportException ex)
        {
            return SubscriptionResult.Fail(ex.Code, ex.Message);
        }

        if (string.IsNullOrEmpty(request?.Path))
            return SubscriptionResult.Fail("invalidArgument", "Path is required.");

        string path;
        try { path = Path.GetFullPath(request!.Path); }
        catch (Exception ex)
        {
            return SubscriptionResult.Fail("invalidPath",
                "Invalid path: " + ex.Message);
        }

        // A file at the path gets invalidArgument, while a missing path gets notFound, so clients
        // can tell the two apart.
        if (!System.IO.Directory.Exists(path))
        {
            if (System.IO.File.Exists(path))
                return SubscriptionResult.Fail("invalidArgument",
                    "Path resolves to a file, not a directory.");
            return SubscriptionResult.Fail("notFound",
                "Directory not found: " + path);
        }

        var handle = new DirectoryViewHandle(ctx.SubscriptionId);
        var subscriber = new Internal.DirectoryViewSubscriber(handle, ctx);

        // Hand the subscriber to the registry BEFORE the initial enumeration
        // runs so it is already attached when the view becomes ready.
        Internal.DirectoryView view;
        bool isFresh;
        // isFresh is true only for the caller that created the view; that caller alone enumerates
        // and must later call MarkReady or MarkFailed.
        try { (view, isFresh) = _registry.AcquireAndAttach(path, subscriber); }
        catch (UnauthorizedAccessException)
        {
            return SubscriptionResult.Fail("accessDenied",
                "Access denied opening watcher for " + path + ".");
        }
        catch (Exception ex)
        {
            return SubscriptionResult.Fail("ioError",
                "Failed to set up directory watcher: " + ex.Message);
        }

        // Detach when the subscription closes (client disconnect,
        // transport drop). The view itself is released back to the
        // registry, so the next open from any client can get a cache hit.
        ctx.ClosedToken.Register(() =>
        {
            // Detach and Release run together when the client goes away, so a view with no
            // subscribers returns to the idle set rather than being dropped.
            view.Detach(subscriber);
            _registry.Release(view);
        });

        List<SnapshotPage> pages;
        try
        {
            if (isFresh)
            {
                // Fresh view: enumerate the directory and build the snapshot
                // pages, then mark the view ready for other subscribers.
                pages = view.BuildInitialPages(SnapshotPageSize, ct);
                _log.LogInformation(
                    "directories.open (fresh): enumerated {Count} entries at {Path}",
                    pages.Sum(p => p.Entries.Length), path);
                // Must follow enumeration: cache-hit subscribers wait on ReadyTask and would
                // otherwise hang.
                view.MarkReady();
            }
            else
            {
                // A cache hit waits for the creator to finish; if the creator fails, this wait
                // throws and lands in the catch blocks below.
                await view.ReadyTask.WaitAsync(ct).ConfigureAwait(false);
                pages = view.SnapshotPages(SnapshotPageSize);
                _log.LogInformation(
                    "directories.open (cache hit): {Count} entries at {Path}",
                    pages.Sum(p => p.Entries.Length), path);
            }
        }
        catch (UnauthorizedAccessException uEx)
        {
            // Only the creator marks failure, so waiting subscribers are released with the error
            // instead of hanging.
            if (isFresh) view.MarkFailed(uEx);
            view.Detach(subscriber);
            // Invalidate rather than Release, so a view that failed to enumerate is not reused
            // from the idle cache.
            _registry.Invalidate(view);
            return SubscriptionResult.Fail("accessDenied",
                "Access denied enumerating " + path + ".");
        }
        catch (Exception ex)
        {
            if (isFresh) view.MarkFailed(ex);
            view.Detach(subscriber);
            _registry.Invalidate(view);
            return SubscriptionResult.Fail("ioError",
                "Failed to enumerate " + path + ": " + ex.Message);
        }

        // An empty directory still returns a valid first page with zero entries.
        var firstPage = pages.Count > 0
            ? pages[0]
            : new SnapshotPage(0, Array.Empty<Foundation.Shell.Contracts.V1.Common.FileEntry>(),
                false, 0);

        // Push the remaining snapshot pages asynchronously so the
        // response to the open call returns quickly.
        _ = StreamRemainderAsync(ctx, handle, view, pages, isFresh);

        var responsePayload = new OpenDirectoryResponse(handle, ctx.SubscriptionId, firstPage);
        return SubscriptionResult.Ok(responsePayload);
    }

    private static async Task StreamRemainderAsync(
        SubscriptionContext ctx,
        DirectoryViewHandle handle,
        Internal.DirectoryView view,
        List<SnapshotPage> pages,
        bool isFresh)
    {
        try
        {
            // Starts at 1 because page 0 already went out in the open response.
            for (int i = 1; i < pages.Count; i++)
            {
                // Stops pushing once the client has gone, instead of writing pages to a closed
                // subscription.
                if (ctx.ClosedToken.IsCancellationRequested) break;
                await ctx.PushEventAsync("directories.snapshotPage",
                    new DirectorySnapshotPageEvent(handle, pages[i]),
                    ctx.ClosedToken).ConfigureAwait(false);
            }
        }
        catch
        {
            // Subscription closed mid-stream - fine.
        }

        // Watchers start only after the snapshot has been streamed, and
        // only for freshly enumerated views.
        if (!isFresh) return;
        // Only the creator starts the watcher, and only after streaming, so change events never
        // interleave with snapshot pages; a failure leaves a static view.
        try { view.StartWatching(); } catch { /* no watcher, static view */ }

        // Overlay cloud placeholder states on views of cloud mounts.
        if (!view.IsCloudMount) return;
        // The view may have been disposed while pages were streaming; skip the overlay then.
        if (view.IsDisposed) return;
        // Uses the view's lifetime token rather than the subscription's, because the overlay
        // belongs to the shared view, not to this subscriber.
        try { await view.ApplyCloudStatesAsync(view.LifetimeToken).ConfigureAwait(false); }
        catch { /* best effort */ }
    }
}
