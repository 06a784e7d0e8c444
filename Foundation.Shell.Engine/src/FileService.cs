/*
 * Serves the files.open, files.read and files.close wire requests against the local filesystem by
 * keeping open read handles in a concurrent dictionary keyed by a random id. Open resolves the
 * path, opens a shareable asynchronous read handle, stores it with the caller's session id and
 * returns the id plus file metadata. Read and close look the id up and act only when the stored
 * session matches the requesting one. Reads use positional RandomAccess calls, so no file position
 * is shared between requests, and DisposeAsync closes whatever is still open.
 */
using System.Collections.Concurrent;
using Microsoft.Extensions.Logging;
using Microsoft.Win32.SafeHandles;
using Foundation.Shell.Contracts.V1.Common;
using Foundation.Shell.Contracts.V1.Files;
using Foundation.Shell.Contracts.V1.Volumes;
using Foundation.Shell.Transport;

using IOFileAttributes = System.IO.FileAttributes;

namespace Foundation.Shell.Engine;

/// <summary>
/// Backing service for the <c>files.*</c> wire ops. Owns a map from
/// <see cref="Foundation.Shell.Contracts.V1.Files.FileHandle.Value"/> to an
/// open <see cref="SafeFileHandle"/> so chunked reads on large files don't
/// need to re-open the path on every <c>files.read</c>.
/// </summary>
public sealed class FileService : IAsyncDisposable
{
    private readonly ILogger _log;
    /// <summary>
    /// Each value records the handle, the resolved path and the owning session; entries leave the
    /// map only through a matching close or through DisposeAsync.
    /// </summary>
    private readonly ConcurrentDictionary<string, OpenFile> _handles = new();

    public FileService(ILogger<FileService>? logger = null)
    {
        // Falling back to the null logger lets the trace call in open run without null checks.
        _log = logger ?? Microsoft.Extensions.Logging.Abstractions.NullLogger<FileService>.Instance;
    }

    /// <summary>
    /// Each accessor returns a method group bound to this instance, so all three wire ops share the
    /// same handle map.
    /// </summary>
    public RequestHandler OpenHandler() => HandleOpenAsync;
    public RequestHandler ReadHandler() => HandleReadAsync;
    public RequestHandler CloseHandler() => HandleCloseAsync;

    private Task<RequestResult> HandleOpenAsync(RequestContext ctx, CancellationToken ct)
    {
        OpenFileRequest req;
        try
        {
            req = ctx.DeserializePayload<OpenFileRequest>();
        }
        catch (TransportException ex)
        {
            return Task.FromResult(RequestResult.Fail(ex.Code, ex.Message));
        }

        // The null-conditional also rejects a payload that deserializes to null, not just an empty
        // path.
        if (string.IsNullOrEmpty(req?.Path))
            return Task.FromResult(RequestResult.Fail("invalidArgument", "Path is required."));

        string resolved;
        try
        {
            // Relative input is made absolute against the engine process's current directory;
            // malformed paths throw here and become invalidPath.
            resolved = Path.GetFullPath(req.Path);
        }
        catch (Exception ex)
        {
            return Task.FromResult(RequestResult.Fail("invalidPath", $"Invalid path: {ex.Message}"));
        }

        FileInfo info;
        SafeFileHandle handle;
        try
        {
            // Sharing read, write and delete lets other processes keep changing or deleting the
            // file while it stays open; the Asynchronous option matches the RandomAccess.ReadAsync
            // calls made later.
            handle = File.OpenHandle(
                resolved,
                FileMode.Open,
                FileAccess.Read,
                FileShare.Read | FileShare.Write | FileShare.Delete,
                FileOptions.Asynchronous);
            // Metadata for the response comes from this FileInfo on the resolved path rather than
            // from the handle.
            info = new FileInfo(resolved);
        }
        catch (FileNotFoundException)
        {
            return Task.FromResult(RequestResult.Fail("notFound", $"File not found: {resolved}"));
        }
        catch (DirectoryNotFoundException)
        {
            return Task.FromResult(RequestResult.Fail("notFound", $"Path not found: {resolved}"));
        }
        catch (UnauthorizedAccessException ex)
        {
            // Distinguish "path resolves to a directory" from "really forbidden."
            try
            {
                // The attribute probe turns a path that names a directory into invalidArgument; if
                // the probe itself fails, the original error is reported as accessDenied.
                var attrs = File.GetAttributes(resolved);
                if ((attrs & IOFileAttributes.Directory) != 0)
                    return Task.FromResult(RequestResult.Fail("invalidArgument", "Path resolves to a directory, not a file."));
            }
            catch { /* attribute probing is best-effort */ }

            return Task.FromResult(RequestResult.Fail("accessDenied", ex.Message));
        }
        catch (IOException ioex)
        {
            return Task.FromResult(RequestResult.Fail("ioError", ioex.Message));
        }
        catch (Exception ex)
        {
            return Task.FromResult(RequestResult.Fail("internal", ex.Message));
        }

        // The "N" format gives 32 hex digits without hyphens, used as the opaque handle id sent to
        // the client.
        var handleId = Guid.NewGuid().ToString("N");
        // Recording the session means a read or close from any other session sees this id as
        // unknown.
        _handles[handleId] = new OpenFile(handle, resolved, ctx.SessionId);

        _log.LogTrace("files.open: handle={HandleId} path={Path}", handleId, resolved);

        var entry = BuildFileEntry(info);
        return Task.FromResult(RequestResult.Ok(new OpenFileResponse(
            new Foundation.Shell.Contracts.V1.Files.FileHandle(handleId),
            entry)));
    }

    // Maximum bytes a single files.read may request. Prevents a caller from
    // coercing a huge allocation on the shared engine process.
    private const int MaxReadLength = 16 * 1024 * 1024;

    private async Task<RequestResult> HandleReadAsync(RequestContext ctx, CancellationToken ct)
    {
        ReadFileRequest req;
        try
        {
            req = ctx.DeserializePayload<ReadFileRequest>();
        }
        catch (TransportException ex)
        {
            return RequestResult.Fail(ex.Code, ex.Message);
        }

        if (req?.Handle is null || string.IsNullOrEmpty(req.Handle.Value))
            return RequestResult.Fail("invalidArgument", "Handle is required.");

        if (req.Length < 0)
            return RequestResult.Fail("invalidArgument", "Length must be >= 0.");

        // Cap: a Length near int.MaxValue would force a 2 GiB byte[]
        // allocation on the shared engine host.
        if (req.Length > MaxReadLength)
            return RequestResult.Fail("invalidArgument", $"Length must be <= {MaxReadLength}.");

        if (req.Offset < 0)
            return RequestResult.Fail("invalidArgument", "Offset must be >= 0.");

        // A handle owned by another session gets the same notFound answer as an id that was never
        // issued.
        if (!_handles.TryGetValue(req.Handle.Value, out var open)
            || !string.Equals(open.SessionId, ctx.SessionId, StringComparison.Ordinal))
            return RequestResult.Fail("notFound", "Unknown file handle.");

        long fileLength;
        try
        {
            // The length is read again on every request, so growth or truncation since the open is
            // taken into account.
            fileLength = RandomAccess.GetLength(open.Handle);
        }
        catch (Exception ex)
        {
            return RequestResult.Fail("ioError", ex.Message);
        }

        // An offset at or past the end returns no bytes with HitEof true, for example offset 100
        // on a 100-byte file; a zero length before the end returns no bytes with HitEof false.
        if (req.Offset >= fileLength)
            return RequestResult.Ok(new ReadFileResponse(Array.Empty<byte>(), HitEof: true));

        if (req.Length == 0)
            return RequestResult.Ok(new ReadFileResponse(Array.Empty<byte>(), HitEof: false));

        var buf = new byte[req.Length];
        int totalRead = 0;
        try
        {
            while (totalRead < req.Length)
            {
                // ReadAsync may return fewer bytes than asked, so both the buffer slice and the
                // file offset advance by totalRead until the buffer is full or a read returns
                // zero.
                int read = await RandomAccess.ReadAsync(open.Handle, buf.AsMemory(totalRead, req.Length - totalRead),
                                                       req.Offset + totalRead, ct).ConfigureAwait(false);
                if (read == 0) break; // EOF
                totalRead += read;
            }
        }
        catch (OperationCanceledException)
        {
            return RequestResult.Fail("cancelled", "Read cancelled.");
        }
        catch (Exception ex)
        {
            return RequestResult.Fail("ioError", ex.Message);
        }

        // Short reads are trimmed: for a 1000-byte file, offset 900 and length 200, the loop reads
        // 100 bytes then 0, so 100 bytes are returned and 900 + 100 >= 1000 sets HitEof.
        var bytes = totalRead == buf.Length ? buf : buf[..totalRead];
        // A read that ends exactly at the end of the file also reports EOF, so the client need not
        // send a further read to find out.
        bool isEof = req.Offset + totalRead >= fileLength;
        return RequestResult.Ok(new ReadFileResponse(bytes, isEof));
    }

    private Task<RequestResult> HandleCloseAsync(RequestContext ctx, CancellationToken ct)
    {
        CloseFileRequest req;
        try
        {
            req = ctx.DeserializePayload<CloseFileRequest>();
        }
        catch (TransportException ex)
        {
            return Task.FromResult(RequestResult.Fail(ex.Code, ex.Message));
        }

        // Close always answers ok; a missing, unknown or foreign handle simply leaves the map
        // untouched.
        if (req?.Handle is not null && !string.IsNullOrEmpty(req.Handle.Value))
        {
            // Removing by key and value only succeeds if the id still maps to this same OpenFile,
            // so two concurrent closes of one id cannot both dispose it.
            if (_handles.TryGetValue(req.Handle.Value, out var open)
                && string.Equals(open.SessionId, ctx.SessionId, StringComparison.Ordinal)
                && _handles.TryRemove(KeyValuePair.Create(req.Handle.Value, open)))
            {
                try { open.Handle.Dispose(); } catch { /* idempotent */ }
            }
        }

        return Task.FromResult(RequestResult.Ok(new CloseFileResponse()));
    }

    // ── Helpers ─────────────────────────────────────────────────────────

    private static Foundation.Shell.Contracts.V1.Common.FileEntry BuildFileEntry(FileInfo fi)
    {
        // Only files reach here, so IsDirectory is fixed false, and a local file carries no cloud
        // state.
        return new Foundation.Shell.Contracts.V1.Common.FileEntry(
            Path: fi.FullName,
            Name: fi.Name,
            IsDirectory: false,
            SizeBytes: fi.Length,
            CreatedUtc: fi.CreationTimeUtc,
            ModifiedUtc: fi.LastWriteTimeUtc,
            AccessedUtc: fi.LastAccessTimeUtc,
            Attributes: MapAttributes(fi.Attributes),
            Volume: VolumeIdFromPath(fi.FullName),
            CloudState: null);
    }

    /// <summary>
    /// Only these seven flags are carried over; any other System.IO attribute bits are dropped.
    /// </summary>
    private static Foundation.Shell.Contracts.V1.Common.FileAttributes MapAttributes(IOFileAttributes a)
    {
        var ours = Foundation.Shell.Contracts.V1.Common.FileAttributes.None;
        if ((a & IOFileAttributes.ReadOnly) != 0) ours |= Foundation.Shell.Contracts.V1.Common.FileAttributes.ReadOnly;
        if ((a & IOFileAttributes.Hidden) != 0) ours |= Foundation.Shell.Contracts.V1.Common.FileAttributes.Hidden;
        if ((a & IOFileAttributes.System) != 0) ours |= Foundation.Shell.Contracts.V1.Common.FileAttributes.System;
        if ((a & IOFileAttributes.Archive) != 0) ours |= Foundation.Shell.Contracts.V1.Common.FileAttributes.Archive;
        if ((a & IOFileAttributes.Compressed) != 0) ours |= Foundation.Shell.Contracts.V1.Common.FileAttributes.Compressed;
        if ((a & IOFileAttributes.Encrypted) != 0) ours |= Foundation.Shell.Contracts.V1.Common.FileAttributes.Encrypted;
        if ((a & IOFileAttributes.ReparsePoint) != 0) ours |= Foundation.Shell.Contracts.V1.Common.FileAttributes.ReparsePoint;
        return ours;
    }

    private static VolumeId VolumeIdFromPath(string path)
    {
        string? root;
        try { root = Path.GetPathRoot(path); }
        catch { root = null; }

        // A path with no root, or one that makes GetPathRoot throw, is assigned the volume id
        // "unknown".
        if (string.IsNullOrEmpty(root))
            return new VolumeId("unknown");

        // Sanitize the volume root into an opaque id. On Windows: "C:\" → "local-C_"; on Unix: "/" → "local-root".
        var slug = root.TrimEnd('\\').TrimEnd('/').Replace('\\', '_').Replace('/', '_').Replace(':', '_');
        if (string.IsNullOrEmpty(slug)) slug = "root";
        return new VolumeId("local-" + slug);
    }

    /// <summary>
    /// Disposes every open file handle owned by the host. Run by the engine
    /// host on shutdown.
    /// </summary>
    public ValueTask DisposeAsync()
    {
        // Every stored handle is disposed before the map is cleared, so ids issued earlier become
        // unknown to later reads and closes.
        foreach (var entry in _handles)
        {
            try { entry.Value.Handle.Dispose(); } catch { /* idempotent */ }
        }
        _handles.Clear();
        return ValueTask.CompletedTask;
    }

    /// <summary>
    /// SessionId is compared ordinally against the request's session on every read and close.
    /// </summary>
    private sealed record OpenFile(SafeFileHandle Handle, string Path, string SessionId);
}
