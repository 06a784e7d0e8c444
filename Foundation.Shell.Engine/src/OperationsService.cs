/*
 * Accepts delete, copy, move and rename requests from a subscription transport, validates each
 * payload synchronously, answers at once with an operation handle, and runs the work on a
 * background task. Each background runner pushes progress events as it goes and finishes with one
 * completed event, whose outcome PushCompletedAsync derives from the success and failure counts.
 * Copy and move share RunTransferAsync: BuildPlan flattens the sources into ordered directory and
 * file items, ResolveConflict picks an action per item from the conflict policy, and a move
 * deletes only those top-level sources whose items all copied. The runners watch the
 * subscription's ClosedToken for cancellation. Errors on individual items are recorded as failures
 * with codes rather than thrown.
 */
using Foundation.Shell.Contracts.V1.Operations;
using Foundation.Shell.Engine.Internal;
using Foundation.Shell.Transport;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Foundation.Shell.Engine;

/// <summary>
/// Producer: bulk file/folder operations. Each method starts a long-running operation that
/// streams <c>operations.progress</c> events over its subscription, ending with a single
/// <c>operations.completed</c> event carrying the per-item outcome.
/// </summary>
/// <remarks>
/// A failure on one item of a copy/move never aborts the whole operation except under
/// <see cref="ConflictPolicy.Fail"/>.
/// Recycle-bin delete is Windows-only; other platforms fall back to permanent delete.
/// </remarks>
public sealed class OperationsService
{
    /// <summary>
    /// Static because every handler and runner below is static. Each constructor call replaces it
    /// for all instances, and until a constructor runs, log calls go to the no-op logger.
    /// </summary>
    private static ILogger _log = NullLogger.Instance;

    public OperationsService(ILogger<OperationsService>? logger = null)
    {
        // The cast lets the null-coalescing operator choose between the typed logger and the
        // non-generic NullLogger instance.
        _log = (ILogger?)logger ?? NullLogger.Instance;
    }

    // ----- delete ---------------------------------------------------------

    public SubscriptionHandler StartDeleteHandler() => HandleStartDeleteAsync;

    /// <summary>
    /// Does only validation before answering. It returns a handle at once and leaves the deletion
    /// to a background task, so the returned result never reflects per-target outcomes. The ct
    /// parameter is not passed on; the run watches ctx.ClosedToken instead.
    /// </summary>
    private static Task<SubscriptionResult> HandleStartDeleteAsync(SubscriptionContext ctx, CancellationToken ct)
    {
        StartDeleteRequest? req;
        // A payload that cannot be deserialized is reported with the transport's own code and
        // message rather than invalidArgument.
        try { req = ctx.DeserializePayload<StartDeleteRequest>(); }
        catch (TransportException tx)
        {
            return Task.FromResult(SubscriptionResult.Fail(tx.Code, tx.Message));
        }

        // A null request, a null array and an empty array all fail the same way, before any handle
        // is created.
        if (req?.Targets is null || req.Targets.Length == 0)
        {
            return Task.FromResult(SubscriptionResult.Fail(
                "invalidArgument",
                "Targets array is required and must be non-empty."));
        }

        // With no options, directories are deleted only when empty and nothing goes to the recycle
        // bin.
        var opts = req.Options ?? new DeleteOptions(Recursive: false, MoveToRecycleBin: false);
        // The handle wraps the subscription id, so a client can match the response and later
        // events by either value.
        var handle = new OperationHandle(ctx.SubscriptionId);

        // The task is neither awaited nor stored; all outcomes reach the client only through
        // pushed events.
        _ = Task.Run(() => RunDeleteAsync(handle, req.Targets, opts, ctx));

        return Task.FromResult(SubscriptionResult.Ok(new StartDeleteResponse(handle, ctx.SubscriptionId)));
    }

    /// <summary>
    /// Deletes targets one at a time in array order and sorts each outcome into counters and a
    /// failure list. It pushes one progress event per target, then a final completed event.
    /// Duplicate targets are processed twice; the second usually ends as notFound.
    /// </summary>
    private static async Task RunDeleteAsync(
        OperationHandle handle,
        string[] targets,
        DeleteOptions opts,
        SubscriptionContext ctx)
    {
        // Cancellation comes from the subscription closing and is checked only between targets, so
        // a target already started is finished before the loop stops.
        var ct = ctx.ClosedToken;
        int total = targets.Length;
        int succeeded = 0, failed = 0;
        // Only file sizes are added; directories contribute nothing, and progress reports
        // BytesTotal as -1 because no total is measured up front.
        long bytesDone = 0;
        var failures = new List<OperationFailure>();

        _log.LogInformation(
            "operations.startDelete: handle={Handle} targets={Targets} recursive={Recursive} recycleBin={RecycleBin}",
            handle.Value, total, opts.Recursive, opts.MoveToRecycleBin);

        for (int i = 0; i < targets.Length; i++)
        {
            // Breaking here still reaches the completed push, where the cancelled token yields the
            // Cancelled outcome.
            if (ct.IsCancellationRequested) break;

            var target = targets[i];
            try
            {
                // Recycle bin is Windows-only; elsewhere, or for a missing target, fall through
                // to the permanent-delete branches below.
                if (opts.MoveToRecycleBin && OperatingSystem.IsWindows() &&
                    (File.Exists(target) || Directory.Exists(target)))
                {
                    // The size is read before the move because the file is gone afterwards;
                    // directories count as 0 bytes.
                    long size = 0;
                    try { if (File.Exists(target)) size = new FileInfo(target).Length; } catch { /* best effort */ }
                    WindowsRecycleBin.SendToRecycleBin(target);
                    succeeded++;
                    bytesDone += size;
                }
                else if (File.Exists(target))
                {
                    long size = 0;
                    try { size = new FileInfo(target).Length; } catch { /* best effort */ }
                    // Cleared first because deleting a read-only file fails with
                    // UnauthorizedAccessException on Windows.
                    TryClearReadOnly(target);
                    File.Delete(target);
                    succeeded++;
                    bytesDone += size;
                }
                else if (Directory.Exists(target))
                {
                    // Recursive deletes clear the read-only bit across the whole tree, so nested
                    // read-only files do not stop Directory.Delete partway. A non-recursive delete
                    // of a non-empty directory throws IOException and is recorded as ioError.
                    if (opts.Recursive) ClearReadOnlyTree(target);
                    else TryClearReadOnly(target);
                    if (opts.Recursive) Directory.Delete(target, recursive: true);
                    else Directory.Delete(target);
                    succeeded++;
                }
                else
                {
                    // A target that is neither a file nor a directory counts as failed but still
                    // gets a progress event below.
                    failures.Add(new OperationFailure(target, "notFound",
                        "Target not found: " + target));
                    failed++;
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                // Exception types map to fixed failure codes: accessDenied, ioError for other IO
                // errors, and internal for anything else. In every case the loop continues with
                // the next target.
                failures.Add(new OperationFailure(target, "accessDenied", ex.Message));
                failed++;
                _log.LogWarning(ex, "Delete denied: {Target}", target);
            }
            catch (IOException ex)
            {
                failures.Add(new OperationFailure(target, "ioError", ex.Message));
                failed++;
                _log.LogWarning(ex, "Delete IO error: {Target}", target);
            }
            catch (Exception ex)
            {
                failures.Add(new OperationFailure(target, "internal", ex.Message));
                failed++;
                _log.LogError(ex, "Delete internal error: {Target}", target);
            }

            // If the push fails, for example because the consumer is gone, the run ends at once
            // without a completed event.
            try
            {
                // ItemsDone is i + 1 whether the target succeeded or failed, so the last event
                // reports ItemsDone equal to total unless the run was cancelled.
                await ctx.PushEventAsync("operations.progress",
                        new OperationProgressEvent(handle, bytesDone, BytesTotal: -1,
                            ItemsDone: i + 1, ItemsTotal: total, CurrentItemPath: target, EstimatedSecondsRemaining: null),
                        ct)
                    .ConfigureAwait(false);
            }
            catch { return; }
        }

        _log.LogInformation(
            "operations.startDelete complete: handle={Handle} succeeded={Succeeded} failed={Failed}",
            handle.Value, succeeded, failed);

        await PushCompletedAsync(ctx, handle, ct, succeeded, failed, skipped: 0, failures);
    }

    /// <summary>
    /// Any failure reading or writing attributes is swallowed, so the delete that follows reports
    /// the real error.
    /// </summary>
    private static void TryClearReadOnly(string path)
    {
        try
        {
            var attrs = File.GetAttributes(path);
            // Clears only the ReadOnly bit and keeps the other attributes.
            if ((attrs & FileAttributes.ReadOnly) != 0)
                File.SetAttributes(path, attrs & ~FileAttributes.ReadOnly);
        }
        catch { /* best effort */ }
    }

    /// <summary>
    /// Clears the read-only bit on the root and on every file and directory beneath it. An error on
    /// one entry is skipped, while an error during enumeration ends the walk silently.
    /// </summary>
    private static void ClearReadOnlyTree(string root)
    {
        try
        {
            var di = new DirectoryInfo(root);
            try
            {
                if ((di.Attributes & FileAttributes.ReadOnly) != 0)
                    di.Attributes &= ~FileAttributes.ReadOnly;
            }
            catch { /* best effort */ }

            foreach (var fsi in di.EnumerateFileSystemInfos("*", SearchOption.AllDirectories))
            {
                try
                {
                    if ((fsi.Attributes & FileAttributes.ReadOnly) != 0)
                        fsi.Attributes &= ~FileAttributes.ReadOnly;
                }
                catch { /* best effort */ }
            }
        }
        catch { /* best effort */ }
    }

    // ----- copy -----------------------------------------------------------

    public SubscriptionHandler StartCopyHandler() => HandleStartCopyAsync;

    public SubscriptionHandler StartMoveHandler() => HandleStartMoveAsync;

    /// <summary>
    /// Copy and move share validation and the transfer runner; they differ only in deleteSources
    /// and in the response type.
    /// </summary>
    private static Task<SubscriptionResult> HandleStartCopyAsync(SubscriptionContext ctx, CancellationToken ct)
    {
        StartCopyRequest? req;
        try { req = ctx.DeserializePayload<StartCopyRequest>(); }
        catch (TransportException tx)
        {
            return Task.FromResult(SubscriptionResult.Fail(tx.Code, tx.Message));
        }

        // Validation receives possibly-null values, so a null request reports the missing-Sources
        // message.
        string? err = ValidateTransfer(req?.Sources, req?.Destination);
        if (err != null) return Task.FromResult(SubscriptionResult.Fail("invalidArgument", err));

        // Missing options default to the Fail conflict policy, which also makes any per-item error
        // abort the run.
        var opts = req!.Options ?? new FileTransferOptions(ConflictPolicy.Fail, true, true, false);
        var handle = new OperationHandle(ctx.SubscriptionId);

        // The null-forgiving operators rely on ValidateTransfer having rejected a null sources
        // array and a null destination.
        _ = Task.Run(() => RunTransferAsync(handle, req.Sources!, req.Destination!, opts, ctx, deleteSources: false));

        return Task.FromResult(SubscriptionResult.Ok(new StartCopyResponse(handle, ctx.SubscriptionId)));
    }

    /// <summary>
    /// Identical to copy except that deleteSources is true, which enables source deletion after a
    /// run that was not aborted.
    /// </summary>
    private static Task<SubscriptionResult> HandleStartMoveAsync(SubscriptionContext ctx, CancellationToken ct)
    {
        StartMoveRequest? req;
        try { req = ctx.DeserializePayload<StartMoveRequest>(); }
        catch (TransportException tx)
        {
            return Task.FromResult(SubscriptionResult.Fail(tx.Code, tx.Message));
        }

        string? err = ValidateTransfer(req?.Sources, req?.Destination);
        if (err != null) return Task.FromResult(SubscriptionResult.Fail("invalidArgument", err));

        var opts = req!.Options ?? new FileTransferOptions(ConflictPolicy.Fail, true, true, false);
        var handle = new OperationHandle(ctx.SubscriptionId);

        _ = Task.Run(() => RunTransferAsync(handle, req.Sources!, req.Destination!, opts, ctx, deleteSources: true));

        return Task.FromResult(SubscriptionResult.Ok(new StartMoveResponse(handle, ctx.SubscriptionId)));
    }

    /// <summary>
    /// Returns an error message, or null when valid. The full path is computed only for the
    /// existence check; the runner receives the destination string as sent, not this normalized
    /// form.
    /// </summary>
    private static string? ValidateTransfer(string[]? sources, string? destination)
    {
        if (sources is null || sources.Length == 0)
            return "Sources array is required and must be non-empty.";
        if (string.IsNullOrEmpty(destination))
            return "Destination is required.";
        try { destination = Path.GetFullPath(destination); }
        catch (Exception ex) { return "Invalid destination: " + ex.Message; }
        // The destination must be an existing directory; it is never created.
        if (!Directory.Exists(destination))
            return "Destination directory not found: " + destination;
        return null;
    }

    /// <summary>
    /// SizeBytes is measured at planning time and is 0 for directories and for missing sources.
    /// </summary>
    private sealed record TransferItem(string SourcePath, string DestPath, bool IsDirectory, long SizeBytes);

    /// <summary>
    /// Internal decision per item, separate from the client-facing ConflictPolicy; Overwrite also
    /// stands for writing when there is no conflict.
    /// </summary>
    private enum ConflictAction { Overwrite, Skip, Fail, AutoRename }

    /// <summary>
    /// Builds a flat plan of directories and files to transfer; each directory entry precedes
    /// its contents. Sources that cannot be found are still planned so that execution records
    /// them as failures.
    /// </summary>
    private static List<TransferItem> BuildPlan(string[] sources, string destinationDir)
    {
        var plan = new List<TransferItem>();
        foreach (var raw in sources)
        {
            string src;
            // Sources whose path cannot be normalized are dropped without a failure entry, so they
            // appear in no count.
            try { src = Path.GetFullPath(raw); }
            catch { continue; }

            if (File.Exists(src))
            {
                long size = 0; try { size = new FileInfo(src).Length; } catch { }
                plan.Add(new TransferItem(src, Path.Combine(destinationDir, Path.GetFileName(src)), false, size));
            }
            else if (Directory.Exists(src))
            {
                // Trailing separators are trimmed so GetFileName returns the folder name:
                // C:\in\pics\ gives pics and a destination root of D:\out\pics.
                string dirName = Path.GetFileName(src.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
                string destRoot = Path.Combine(destinationDir, dirName);
                plan.Add(new TransferItem(src, destRoot, true, 0));
                // Any enumeration exception here escapes BuildPlan and fails the whole transfer in
                // RunTransferAsync.
                AppendTree(src, destRoot, plan);
            }
            else
            {
                // Not found — let execution record it as a failure.
                plan.Add(new TransferItem(src, Path.Combine(destinationDir, Path.GetFileName(src)), false, 0));
            }
        }
        return plan;
    }

    /// <summary>
    /// Walks depth-first. Each subdirectory entry is added before its own subtree, and a
    /// directory's files come after all of its subdirectories. As a result, every destination
    /// folder is created before anything is copied into it.
    /// </summary>
    private static void AppendTree(string srcDir, string destDir, List<TransferItem> plan)
    {
        foreach (var sub in Directory.EnumerateDirectories(srcDir))
        {
            string name = Path.GetFileName(sub);
            string destSub = Path.Combine(destDir, name);
            plan.Add(new TransferItem(sub, destSub, true, 0));
            AppendTree(sub, destSub, plan);
        }
        foreach (var file in Directory.EnumerateFiles(srcDir))
        {
            string name = Path.GetFileName(file);
            string destFile = Path.Combine(destDir, name);
            long size = 0; try { size = new FileInfo(file).Length; } catch { }
            plan.Add(new TransferItem(file, destFile, false, size));
        }
    }

    /// <summary>
    /// Maps a conflicting item to an action. An existing destination folder is always skipped, so
    /// the folder's contents merge into it; the policy applies to a directory only when a file
    /// occupies its destination path. RunTransferAsync calls this for a directory only when
    /// Directory.Exists is true, so directories get Skip from there.
    /// </summary>
    private static ConflictAction ResolveConflict(TransferItem item, ConflictPolicy policy)
    {
        if (item.IsDirectory)
        {
            if (Directory.Exists(item.DestPath)) return ConflictAction.Skip;
            if (!File.Exists(item.DestPath)) return ConflictAction.Overwrite; // no conflict, just write

            // SkipIfOlder is not listed for directories, so it falls to Fail like any unlisted
            // policy.
            return policy switch
            {
                ConflictPolicy.Skip => ConflictAction.Skip,
                ConflictPolicy.Overwrite => ConflictAction.Overwrite,
                ConflictPolicy.AutoRename => ConflictAction.AutoRename,
                _ => ConflictAction.Fail
            };
        }

        // For files, any policy not matched, including Fail, yields Fail.
        return policy switch
        {
            ConflictPolicy.Skip => ConflictAction.Skip,
            ConflictPolicy.Overwrite => ConflictAction.Overwrite,
            ConflictPolicy.SkipIfOlder => SkipIfOlderDecision(item),
            ConflictPolicy.AutoRename => ConflictAction.AutoRename,
            _ => ConflictAction.Fail
        };
    }

    /// <summary>
    /// Overwrites only when the source is strictly newer. Equal or older timestamps skip the item,
    /// and an error reading either time fails it.
    /// </summary>
    private static ConflictAction SkipIfOlderDecision(TransferItem item)
    {
        try
        {
            var srcWrite = File.GetLastWriteTimeUtc(item.SourcePath);
            var destWrite = File.GetLastWriteTimeUtc(item.DestPath);
            return srcWrite > destWrite ? ConflictAction.Overwrite : ConflictAction.Skip;
        }
        catch { return ConflictAction.Fail; }
    }

    /// <summary>
    /// Tries name (1) through name (999) in the same folder, e.g. D:\out\a.txt becomes D:\out\a
    /// (1).txt, then a (2).txt. A candidate taken by either a file or a directory is passed over.
    /// After 999 taken names, a GUID in N format forms the name.
    /// </summary>
    private static string AutoRenameDestination(string destPath)
    {
        string dir = Path.GetDirectoryName(destPath) ?? string.Empty;
        string name = Path.GetFileNameWithoutExtension(destPath);
        string ext = Path.GetExtension(destPath);
        for (int n = 1; n < 1000; n++)
        {
            string candidate = Path.Combine(dir, $"{name} ({n}){ext}");
            if (!File.Exists(candidate) && !Directory.Exists(candidate)) return candidate;
        }
        return Path.Combine(dir, $"{name} ({Guid.NewGuid():N}){ext}");
    }

    /// <summary>Resolve which top-level source item an internal plan entry belongs to (for move cleanup).</summary>
    private static string TopLevelSource(string itemSource, string[] tops)
    {
        // The longest matching prefix wins: with tops C:\src and C:\src\sub, the item
        // C:\src\sub\f.txt maps to C:\src\sub. The returned value is the top as given in the
        // request, not its full path, so it matches the strings iterated in the move cleanup. With
        // no match, the item's own path is returned.
        string best = itemSource;
        int bestLen = 0;
        foreach (var top in tops)
        {
            string t; try { t = Path.GetFullPath(top); } catch { continue; }
            if (itemSource.StartsWith(t, StringComparison.OrdinalIgnoreCase) && t.Length > bestLen)
            {
                best = top; bestLen = t.Length;
            }
        }
        return best;
    }

    /// <summary>
    /// Builds the plan, then walks it once in order, resolving conflicts, creating directories and
    /// copying files. Along the way it tracks counts, bytes, and which top-level sources had
    /// successes or failures. For a move, sources are deleted only after the walk, so a failure
    /// midway never loses an original.
    /// </summary>
    private static async Task RunTransferAsync(OperationHandle handle, string[] sources, string destination,
        FileTransferOptions opts, SubscriptionContext ctx, bool deleteSources)
    {
        var ct = ctx.ClosedToken;

        _log.LogInformation(
            "operations.start{Verb}: handle={Handle} sources={SourceCount} dest={Dest} policy={Policy}",
            deleteSources ? "Move" : "Copy", handle.Value, sources.Length, destination, opts.OnConflict);

        List<TransferItem> plan;
        // A planning exception ends the run with one ioError failure against the first source and
        // no progress events.
        try { plan = BuildPlan(sources, destination); }
        catch (Exception ex)
        {
            _log.LogError(ex, "Transfer plan failed for handle={Handle}", handle.Value);
            await PushCompletedAsync(ctx, handle, ct, succeeded: 0, failed: 1, skipped: 0,
                new List<OperationFailure> { new(sources[0] ?? "(unknown)", "ioError", ex.Message) });
            return;
        }

        // The byte total sums planned file sizes only, while the item total also counts
        // directories, so ItemsDone advances for folders as well.
        long bytesTotal = 0;
        int itemsTotal = plan.Count;
        foreach (var p in plan) if (!p.IsDirectory) bytesTotal += p.SizeBytes;

        int succeeded = 0, failed = 0, skipped = 0;
        long bytesDone = 0;
        var failures = new List<OperationFailure>();
        // Both sets hold top-level source strings as given in the request. A top must be in the
        // first set and absent from the second to be deleted on a move.
        var succeededSourceTops = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        var failedSourceTops = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        bool aborted = false;
        for (int i = 0; i < plan.Count; i++)
        {
            // Cancellation sets aborted, which both stops the loop and suppresses source deletion
            // for a move.
            if (ct.IsCancellationRequested) { aborted = true; break; }
            var item = plan[i];

            try
            {
                string dest = item.DestPath;
                // A directory item conflicts here only with an existing directory; a file at the
                // directory's path is not detected at this point and surfaces when CreateDirectory
                // throws.
                bool destExists = item.IsDirectory ? Directory.Exists(dest) : File.Exists(dest);

                if (destExists)
                {
                    var action = ResolveConflict(item, opts.OnConflict);
                    if (action == ConflictAction.Skip)
                    {
                        // A skipped file marks its top-level source as failed, so a move will not
                        // delete a source whose file was left uncopied. A skipped directory does
                        // not, since its contents still get their own entries.
                        if (!item.IsDirectory) failedSourceTops.Add(TopLevelSource(item.SourcePath, sources));
                        skipped++;
                        // A skip reports progress here and continues, bypassing the progress push
                        // at the end of the loop.
                        await PushProgressAsync(ctx, handle, bytesDone, bytesTotal, i + 1, itemsTotal, item.SourcePath, ct);
                        continue;
                    }
                    if (action == ConflictAction.Fail)
                    {
                        failures.Add(new OperationFailure(item.SourcePath, "conflict",
                            "Destination already exists: " + dest));
                        failed++;
                        aborted = true; // Fail aborts the whole operation
                        break;
                    }
                    // AutoRename renames only files.
                    if (action == ConflictAction.AutoRename && !item.IsDirectory)
                    {
                        dest = AutoRenameDestination(dest);
                    }
                }

                if (item.IsDirectory)
                {
                    Directory.CreateDirectory(dest);
                }
                else
                {
                    // Overwrite is always true because the conflict decision is already made: no
                    // file existed, the policy allowed overwriting, or dest was renamed to a free
                    // name.
                    File.Copy(item.SourcePath, dest, overwrite: true);
                    if (opts.PreserveTimestamps)
                    {
                        try
                        {
                            var fi = new FileInfo(item.SourcePath);
                            // Times are set after the data is copied so the copy's own write does
                            // not replace them. A failure here leaves the copy in place and still
                            // counts it as a success.
                            File.SetCreationTimeUtc(dest, fi.CreationTimeUtc);
                            File.SetLastWriteTimeUtc(dest, fi.LastWriteTimeUtc);
                        }
                        catch { /* best effort */ }
                    }
                    // Bytes use the size recorded at planning, not the length actually copied.
                    bytesDone += item.SizeBytes;
                }
                succeeded++;
                // Directories also mark their top as succeeded, so a top-level folder holding no
                // files can still qualify for deletion on a move.
                succeededSourceTops.Add(TopLevelSource(item.SourcePath, sources));
            }
            catch (UnauthorizedAccessException ex)
            {
                failures.Add(new OperationFailure(item.SourcePath, "accessDenied", ex.Message));
                failed++;
                failedSourceTops.Add(TopLevelSource(item.SourcePath, sources));
                // Under the Fail policy, any error, not just a conflict, aborts the run and
                // prevents move cleanup; under other policies the loop goes on to the next item.
                if (opts.OnConflict == ConflictPolicy.Fail) { aborted = true; break; }
            }
            catch (IOException ex)
            {
                failures.Add(new OperationFailure(item.SourcePath, "ioError", ex.Message));
                failed++;
                failedSourceTops.Add(TopLevelSource(item.SourcePath, sources));
                if (opts.OnConflict == ConflictPolicy.Fail) { aborted = true; break; }
            }
            catch (Exception ex)
            {
                failures.Add(new OperationFailure(item.SourcePath, "internal", ex.Message));
                failed++;
                failedSourceTops.Add(TopLevelSource(item.SourcePath, sources));
                if (opts.OnConflict == ConflictPolicy.Fail) { aborted = true; break; }
            }

            // A failed progress push ends the run with no completed event and no move cleanup.
            try
            {
                await PushProgressAsync(ctx, handle, bytesDone, bytesTotal, i + 1, itemsTotal, item.SourcePath, ct);
            }
            catch { return; }
        }

        // Move: remove the source top-levels that copied cleanly (never delete a source
        // top-level that contains an item whose copy failed).
        if (deleteSources && !aborted)
        {
            foreach (var top in sources)
            {
                // A top-level source is deleted only when at least one of its items succeeded and
                // none failed or was a skipped file; a source that produced no plan entries never enters the success set
                // and is kept.
                if (!succeededSourceTops.Contains(top) || failedSourceTops.Contains(top)) continue;
                try
                {
                    if (File.Exists(top)) File.Delete(top);
                    else if (Directory.Exists(top)) Directory.Delete(top, recursive: true);
                }
                catch (Exception ex)
                {
                    // A source-delete error adds a failure but does not reduce succeeded, so the
                    // outcome becomes PartialSuccess.
                    failures.Add(new OperationFailure(top, "ioError",
                        "Copy succeeded but source delete failed: " + ex.Message));
                    failed++;
                }
            }
        }

        _log.LogInformation(
            "operations.start{Verb} complete: handle={Handle} succeeded={Succeeded} failed={Failed} skipped={Skipped}",
            deleteSources ? "Move" : "Copy", handle.Value, succeeded, failed, skipped);

        await PushCompletedAsync(ctx, handle, ct, succeeded, failed, skipped, failures);
    }

    /// <summary>
    /// EstimatedSecondsRemaining is always null from this helper.
    /// </summary>
    private static Task PushProgressAsync(
        SubscriptionContext ctx, OperationHandle handle,
        long bytesDone, long bytesTotal, int itemsDone, int itemsTotal, string currentItem,
        CancellationToken ct)
        => ctx.PushEventAsync("operations.progress",
            new OperationProgressEvent(handle, bytesDone, bytesTotal, itemsDone, itemsTotal, currentItem, null), ct);

    /// <summary>
    /// Outcome precedence: Cancelled first, then Success when nothing failed (even if everything
    /// was skipped), Failed when nothing succeeded, otherwise PartialSuccess. For example, 5
    /// succeeded and 1 failed gives PartialSuccess, while 0 succeeded, 0 failed and 3 skipped gives
    /// Success.
    /// </summary>
    private static async Task PushCompletedAsync(
        SubscriptionContext ctx, OperationHandle handle, CancellationToken ct,
        int succeeded, int failed, int skipped, List<OperationFailure> failures)
    {
        var outcome = ct.IsCancellationRequested ? OperationOutcome.Cancelled
            : failed == 0 ? OperationOutcome.Success
            : succeeded == 0 ? OperationOutcome.Failed
            : OperationOutcome.PartialSuccess;

        try
        {
            // Push errors are swallowed, so the runner finishes normally even when the consumer is
            // gone.
            await ctx.PushEventAsync("operations.completed",
                new OperationCompletedEvent(handle, outcome, succeeded, failed, skipped, failures.ToArray()),
                ct)
                .ConfigureAwait(false);
        }
        catch { /* consumer disconnected */ }
    }

    // ----- rename ---------------------------------------------------------

    public SubscriptionHandler StartRenameHandler() => HandleStartRenameAsync;

    /// <summary>
    /// Checks synchronously that Path and NewName are present and that NewName has no separator,
    /// then normalizes Path and runs the rename on a background task.
    /// </summary>
    private static Task<SubscriptionResult> HandleStartRenameAsync(SubscriptionContext ctx, CancellationToken ct)
    {
        StartRenameRequest? req;
        try { req = ctx.DeserializePayload<StartRenameRequest>(); }
        catch (TransportException tx)
        {
            return Task.FromResult(SubscriptionResult.Fail(tx.Code, tx.Message));
        }

        if (string.IsNullOrEmpty(req?.Path))
        {
            return Task.FromResult(SubscriptionResult.Fail(
                "invalidArgument",
                "Path is required."));
        }
        if (string.IsNullOrEmpty(req.NewName))
        {
            return Task.FromResult(SubscriptionResult.Fail(
                "invalidArgument",
                "NewName is required."));
        }
        // NewName must be a leaf name, never a path (no separators).
        if (req.NewName.Contains(Path.DirectorySeparatorChar) ||
            req.NewName.Contains(Path.AltDirectorySeparatorChar))
        {
            return Task.FromResult(SubscriptionResult.Fail(
                "invalidArgument",
                "NewName must not contain a path separator."));
        }

        string src;
        try { src = Path.GetFullPath(req.Path); }
        catch (Exception ex)
        {
            // Normalization errors use the invalidPath code rather than invalidArgument.
            return Task.FromResult(SubscriptionResult.Fail("invalidPath",
                "Invalid path: " + ex.Message));
        }

        var handle = new OperationHandle(ctx.SubscriptionId);

        _ = Task.Run(() => RunRenameAsync(handle, src, req.NewName, ctx));

        return Task.FromResult(SubscriptionResult.Ok(new StartRenameResponse(handle, ctx.SubscriptionId)));
    }

    /// <summary>
    /// Renames within the same parent folder. An existing file or directory at the target name is
    /// reported as alreadyExists rather than overwritten, and a missing source is reported as
    /// notFound. Whatever happens, one progress event (1 of 1) and one completed event follow.
    /// </summary>
    private static async Task RunRenameAsync(OperationHandle handle, string srcPath, string newName,
        SubscriptionContext ctx)
    {
        var ct = ctx.ClosedToken;
        int succeeded = 0, failed = 0;
        var failures = new List<OperationFailure>();

        string? parent = Path.GetDirectoryName(srcPath);
        // GetDirectoryName returns null for a root path, which leaves dest as the bare new name.
        string dest = parent is null ? newName : Path.Combine(parent, newName);

        try
        {
            if (File.Exists(srcPath))
            {
                if (File.Exists(dest) || Directory.Exists(dest))
                {
                    failures.Add(new OperationFailure(srcPath, "alreadyExists",
                        "A file or directory already exists at " + dest + "."));
                    failed++;
                }
                else
                {
                    File.Move(srcPath, dest);
                    succeeded++;
                }
            }
            else if (Directory.Exists(srcPath))
            {
                if (File.Exists(dest) || Directory.Exists(dest))
                {
                    failures.Add(new OperationFailure(srcPath, "alreadyExists",
                        "A file or directory already exists at " + dest + "."));
                    failed++;
                }
                else
                {
                    Directory.Move(srcPath, dest);
                    succeeded++;
                }
            }
            else
            {
                failures.Add(new OperationFailure(srcPath, "notFound", "Path not found: " + srcPath));
                failed++;
            }
        }
        catch (UnauthorizedAccessException ex)
        {
            failures.Add(new OperationFailure(srcPath, "accessDenied", ex.Message));
            failed++;
        }
        catch (IOException ex)
        {
            failures.Add(new OperationFailure(srcPath, "ioError", ex.Message));
            failed++;
        }
        catch (Exception ex)
        {
            failures.Add(new OperationFailure(srcPath, "internal", ex.Message));
            failed++;
        }

        // Unlike delete and transfer, a failed progress push here does not skip the completed
        // event.
        try
        {
            await PushProgressAsync(ctx, handle, bytesDone: 0, bytesTotal: 0,
                itemsDone: 1, itemsTotal: 1, currentItem: srcPath, ct);
        }
        catch { /* consumer gone */ }

        await PushCompletedAsync(ctx, handle, ct, succeeded, failed, skipped: 0, failures);
    }
}
