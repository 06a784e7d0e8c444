/*
 * Drives the engine process shared by the "engine" collection over its pipe transport, covering
 * wire and volumes, directory views, file reads and file operations. Each test connects through
 * the fixture, sends one-shot requests with Ask or opens subscriptions with Sub, then checks
 * responses, streamed events and the files left on disk. Failures are checked by the transport
 * error code that Wire.Code extracts. RunAsync turns an operation subscription into its completion
 * event and collects progress events on the way.
 */
using Foundation.Shell.Contracts.V1.Common;
using Foundation.Shell.Contracts.V1.Directories;
using Foundation.Shell.Contracts.V1.Files;
using Foundation.Shell.Contracts.V1.Operations;
using Foundation.Shell.Contracts.V1.Volumes;
using Foundation.Shell.Contracts.V1.Wire;
using Foundation.Shell.Transport;
using Xunit;

namespace Foundation.Shell.Engine.Tests;

/// <summary>One test per handler group, each through the running engine.</summary>
[Collection("engine")]
public sealed class EngineHandlerTests(EngineFixture fx)
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own empty folder under the
    /// fixture root and never sees another test's files.
    /// </summary>
    private readonly string _dir = Directory.CreateDirectory(Path.Combine(fx.Root, "work", Guid.NewGuid().ToString("N"))).FullName;

    /// <summary>
    /// Writes text to a path relative to the test folder, creating any missing parent folders
    /// first, and returns the full path for later assertions.
    /// </summary>
    private string Write(string rel, string text)
    {
        var p = Path.Combine(_dir, rel);
        Directory.CreateDirectory(Path.GetDirectoryName(p)!);
        File.WriteAllText(p, text);
        return p;
    }

    [Fact]
    public async Task Ping_volumes_and_a_second_engine_that_exits()
    {
        // Each connection authenticates with the token the running engine stored, which
        // EngineDiscovery finds because the fixture points XDG_DATA_HOME at its temp root.
        await using var c = await fx.Engine.ConnectAsync();
        var pong = await c.Ask<PingRequest, PingResponse>("wire.ping", new PingRequest());
        // The server clock only has to be within the last minute, which is enough to show a real
        // reply came back without depending on exact timing.
        Assert.True(pong.ServerTimeUtc > DateTime.UtcNow.AddMinutes(-1));

        var list = await c.Ask<ListVolumesRequest, ListVolumesResponse>("volumes.list", new ListVolumesRequest());
        // Exactly one volume may carry the id "local-root"; its mount must be a UnixMount at "/".
        var root = Assert.Single(list.Volumes, v => v.Id.Value == "local-root");
        Assert.Equal("/", Assert.IsType<UnixMount>(root.Mount).MountPoint);
        var got = await c.Ask<GetVolumeRequest, GetVolumeResponse>("volumes.get", new GetVolumeRequest(root.Id));
        Assert.Equal("/", got.Volume.PathPrefix);
        // An unknown volume id comes back as a transport error with code "notFound", not as an
        // empty response.
        Assert.Equal("notFound", await Wire.Code(() =>
            c.Ask<GetVolumeRequest, GetVolumeResponse>("volumes.get", new GetVolumeRequest(new VolumeId("local-nope")))));
        var sub = await c.Sub<SubscribeVolumesRequest, SubscribeVolumesResponse>("volumes.subscribe", new SubscribeVolumesRequest());
        Assert.NotEmpty(sub.Response.SubscriptionId);

        // A second engine leaves the running one and its token alone.
        var token = EngineDiscovery.ReadStoredToken();
        // RunSecondAsync starts another engine on the same folders and reads its output until it
        // exits. The test then checks three things: the message it printed, that the stored token
        // is unchanged, and that the first connection still answers a ping.
        var second = await fx.Engine.RunSecondAsync();
        Assert.Contains("Another engine is already running", second);
        Assert.Equal(token, EngineDiscovery.ReadStoredToken());
        await c.Ask<PingRequest, PingResponse>("wire.ping", new PingRequest());
    }

    [Fact]
    public async Task Directory_opens_in_pages_then_follows_the_file_system_and_creates_folders()
    {
        // The test makes 205 files plus one folder, 206 entries in all. That is more than the
        // first page of 200, so a second page has to be streamed.
        for (int i = 0; i < 205; i++) Write($"f{i:D3}.txt", "x");
        Directory.CreateDirectory(Path.Combine(_dir, "zsub"));
        await using var c = await fx.Engine.ConnectAsync();

        var open = await c.Sub<OpenDirectoryRequest, OpenDirectoryResponse>("directories.open", new OpenDirectoryRequest(_dir));
        var sub = open.Subscription;
        var first = open.Response.InitialPage;
        // Page 0 arrives in the open response with 200 entries and HasMore set. Its first entry is
        // the "zsub" folder, because folders sort ahead of files even though "z" sorts last by
        // name.
        Assert.True(first.Entries.Length == 200 && first.HasMore && first.Entries[0].IsDirectory); // folders first
        var page = await sub.NextAsync<DirectorySnapshotPageEvent>("directories.snapshotPage");
        // The rest comes as a snapshotPage event: page index 1, holding 206 − 200 = 6 entries,
        // with 206 entries known in total.
        Assert.Equal((1, 6, 206), (page.Page.PageIndex, page.Page.Entries.Length, page.Page.TotalKnown));

        // After the snapshot, the same subscription reports live changes. Each step below waits
        // for the event its own file-system change causes.
        var added = Write("new.txt", "");
        Assert.Equal(added, (await sub.NextAsync<DirectoryEntryAddedEvent>("directories.entryAdded")).Entry.Path);
        File.WriteAllText(added, "grown");
        // Writing "grown" makes the file 5 bytes long. Other change events for the same file may
        // arrive first, so the match waits for the one reporting size 5.
        await sub.NextAsync<DirectoryEntryChangedEvent>("directories.entryChanged", e => e.Entry.SizeBytes == 5);
        var renamed = Path.Combine(_dir, "renamed.txt");
        File.Move(added, renamed);
        var rn = await sub.NextAsync<DirectoryEntryRenamedEvent>("directories.entryRenamed");
        Assert.Equal((added, renamed), (rn.OldPath, rn.NewEntry.Path));
        File.Delete(renamed);
        // Only the removal of the renamed path counts; the old path already left the view through
        // the rename event.
        await sub.NextAsync<DirectoryEntryRemovedEvent>("directories.entryRemoved", e => e.Path == renamed);
        await sub.DisposeAsync();

        // Both missing levels, "a" and "a/b", are created by one request, and the response entry
        // describes the new folder.
        var created = await c.Ask<CreateDirectoryRequest, CreateDirectoryResponse>("directories.create",
            new CreateDirectoryRequest(Path.Combine(_dir, "a", "b")));
        Assert.True(created.Entry.IsDirectory && Directory.Exists(created.Entry.Path));
        // Creating a folder where a file already exists is refused with "alreadyExists".
        Assert.Equal("alreadyExists", await Wire.Code(() => c.Ask<CreateDirectoryRequest, CreateDirectoryResponse>(
            "directories.create", new CreateDirectoryRequest(Path.Combine(_dir, "f000.txt")))));
        Assert.Equal("notFound", await Wire.Code(() => c.Sub<OpenDirectoryRequest, OpenDirectoryResponse>(
            "directories.open", new OpenDirectoryRequest(Path.Combine(_dir, "missing")))));
    }

    [Fact]
    public async Task File_is_read_in_chunks_to_its_end_and_closed()
    {
        // The file is 100,000 bytes whose values run 0–255 over and over from the byte cast, so
        // any misplaced or repeated chunk changes the content.
        var (path, bytes) = (Path.Combine(_dir, "data.bin"), Enumerable.Range(0, 100_000).Select(i => (byte)i).ToArray());
        File.WriteAllBytes(path, bytes);
        await using var c = await fx.Engine.ConnectAsync();

        var open = await c.Ask<OpenFileRequest, OpenFileResponse>("files.open", new OpenFileRequest(path));
        Assert.Equal(100_000, open.Entry.SizeBytes);
        // The first read covers bytes 0–65535 and does not reach the end. The second read starts
        // at 65536 and asks for 65536 bytes, but only 34,464 remain, so it reports HitEof.
        var a = await c.Ask<ReadFileRequest, ReadFileResponse>("files.read", new ReadFileRequest(open.Handle, 0, 65536));
        var b = await c.Ask<ReadFileRequest, ReadFileResponse>("files.read", new ReadFileRequest(open.Handle, 65536, 65536));
        Assert.True(!a.HitEof && b.HitEof);
        Assert.Equal(bytes, a.Data.Concat(b.Data));
        // A single read of 17 MiB is refused with "invalidArgument", while the handle stays
        // usable.
        Assert.Equal("invalidArgument", await Wire.Code(() =>
            c.Ask<ReadFileRequest, ReadFileResponse>("files.read", new ReadFileRequest(open.Handle, 0, 17 * 1024 * 1024))));

        await c.Ask<CloseFileRequest, CloseFileResponse>("files.close", new CloseFileRequest(open.Handle));
        // Closing an already closed handle succeeds again. A read on that handle afterwards fails
        // with "notFound".
        await c.Ask<CloseFileRequest, CloseFileResponse>("files.close", new CloseFileRequest(open.Handle)); // idempotent
        Assert.Equal("notFound", await Wire.Code(() =>
            c.Ask<ReadFileRequest, ReadFileResponse>("files.read", new ReadFileRequest(open.Handle, 0, 10))));
    }

    /// <summary>
    /// Subscribes to an operation and reads its events until "operations.completed", adding each
    /// progress event to the optional list. It disposes the subscription before returning the
    /// completion. The 20-second timeout from EngineProcess.Timeout bounds the wait; if the stream
    /// ends with no completion, it throws.
    /// </summary>
    private static async Task<OperationCompletedEvent> RunAsync<TReq, TResp>(IClientTransport c, string op, TReq req, List<OperationProgressEvent>? progress = null)
    {
        var s = await c.Sub<TReq, TResp>(op, req);
        await foreach (var ev in s.Subscription.Events.WithCancellation(EngineProcess.Timeout()))
        {
            if (ev.EventType == "operations.progress") progress?.Add(ev.DeserializePayload<OperationProgressEvent>()!);
            if (ev.EventType != "operations.completed") continue;
            await s.Subscription.DisposeAsync();
            return ev.DeserializePayload<OperationCompletedEvent>()!;
        }
        throw new InvalidOperationException("no completion");
    }

    /// <summary>
    /// Only the conflict policy varies between calls; the three flags are the same for every
    /// transfer in these tests.
    /// </summary>
    private static FileTransferOptions Policy(ConflictPolicy p) => new(p, true, true, false);

    private static Task<OperationCompletedEvent> CopyAsync(IClientTransport c, string dest, ConflictPolicy p, params string[] src)
        => RunAsync<StartCopyRequest, StartCopyResponse>(c, "operations.startCopy", new StartCopyRequest(src, dest, Policy(p)));

    [Fact]
    public async Task Operations_copy_move_delete_rename_with_progress_conflicts_and_cancel()
    {
        var a = Write("src/a.txt", "new");
        Write("src/d/inner.txt", "in");
        var dest = Path.Combine(_dir, "dest");
        await using var c = await fx.Engine.ConnectAsync();
        // The destination folder does not exist yet, so starting the copy fails with
        // "invalidArgument" before any operation runs. It is created right after.
        Assert.Equal("invalidArgument", await Wire.Code(() => CopyAsync(c, dest, ConflictPolicy.Fail, a)));
        Directory.CreateDirectory(dest);

        var progress = new List<OperationProgressEvent>();
        // Policy(0) passes the ConflictPolicy enum's zero value. The destination is empty here, so
        // no conflict arises.
        var copy = await RunAsync<StartCopyRequest, StartCopyResponse>(c, "operations.startCopy",
            new StartCopyRequest(new[] { a, Path.Combine(_dir, "src", "d") }, dest, Policy(0)), progress);
        // The two sources expand to three items, a.txt, folder d and d/inner.txt, and the last
        // progress event already reports all three done.
        Assert.Equal((OperationOutcome.Success, 3, 3), (copy.Outcome, copy.ItemsSucceeded, progress.Last().ItemsDone));
        Assert.Equal("in", File.ReadAllText(Path.Combine(dest, "d", "inner.txt")));

        // Each conflict policy against dest/a.txt.
        var target = Path.Combine(dest, "a.txt");
        File.WriteAllText(target, "old");
        var fail = await CopyAsync(c, dest, ConflictPolicy.Fail, a);
        Assert.Equal((OperationOutcome.Failed, "conflict"), (fail.Outcome, fail.Failures.Single().ErrorCode));
        Assert.Equal(1, (await CopyAsync(c, dest, ConflictPolicy.Skip, a)).ItemsSkipped);
        // Dating the target a day ahead makes the source the older file, so SkipIfOlder skips it
        // and the target keeps "old".
        File.SetLastWriteTimeUtc(target, DateTime.UtcNow.AddDays(1));
        Assert.Equal(1, (await CopyAsync(c, dest, ConflictPolicy.SkipIfOlder, a)).ItemsSkipped);
        Assert.Equal("old", File.ReadAllText(target));
        // AutoRename leaves the target alone and writes the copy under the next free name, "a
        // (1).txt".
        await CopyAsync(c, dest, ConflictPolicy.AutoRename, a);
        Assert.Equal("new", File.ReadAllText(Path.Combine(dest, "a (1).txt")));
        await CopyAsync(c, dest, ConflictPolicy.Overwrite, a);
        Assert.Equal("new", File.ReadAllText(target));

        // Moving "src" into "dest/d" puts the whole folder beneath it, so a.txt ends up at
        // dest/d/src/a.txt and src no longer exists.
        await RunAsync<StartMoveRequest, StartMoveResponse>(c, "operations.startMove",
            new StartMoveRequest(new[] { Path.Combine(_dir, "src") }, Path.Combine(dest, "d"), Policy(0)));
        Assert.True(!Directory.Exists(Path.Combine(_dir, "src")) && File.Exists(Path.Combine(dest, "d", "src", "a.txt")));

        Assert.Equal(OperationOutcome.Success, (await RunAsync<StartRenameRequest, StartRenameResponse>(c, "operations.startRename",
            new StartRenameRequest(target, "b.txt"))).Outcome);
        // The new name "a (1).txt" already exists from the AutoRename copy, so the rename fails
        // with "alreadyExists". It is reported as a failure in the completion event, not as a
        // transport error.
        var taken = await RunAsync<StartRenameRequest, StartRenameResponse>(c, "operations.startRename",
            new StartRenameRequest(Path.Combine(dest, "b.txt"), "a (1).txt"));
        Assert.Equal("alreadyExists", taken.Failures.Single().ErrorCode);

        // One existing source and one missing one give PartialSuccess with a single "notFound"
        // failure. The existing folder is still deleted.
        var delete = await RunAsync<StartDeleteRequest, StartDeleteResponse>(c, "operations.startDelete",
            new StartDeleteRequest(new[] { Path.Combine(dest, "d"), Path.Combine(dest, "nope") }, new DeleteOptions(true, false)));
        Assert.Equal((OperationOutcome.PartialSuccess, "notFound"), (delete.Outcome, delete.Failures.Single().ErrorCode));
        Assert.False(Directory.Exists(Path.Combine(dest, "d")));

        // Cancel: unsubscribing stops the copy between items.
        var big = Directory.CreateDirectory(Path.Combine(_dir, "big")).FullName;
        var blob = new byte[256 * 1024];
        // The copy is 300 files of 256 KiB each, 75 MiB in all, which is enough that it is still
        // running when the first progress event arrives.
        for (int i = 0; i < 300; i++) File.WriteAllBytes(Path.Combine(big, $"{i}.bin"), blob);
        var to = Directory.CreateDirectory(Path.Combine(_dir, "to")).FullName;
        var s = await c.Sub<StartCopyRequest, StartCopyResponse>("operations.startCopy", new StartCopyRequest(new[] { big }, to, Policy(0)));
        await s.Subscription.NextAsync<OperationProgressEvent>("operations.progress");
        // Closing the subscription after the first progress event is what cancels the copy. The
        // one-second delay lets any item in flight finish before the files are counted.
        await s.Subscription.CloseAsync(EngineProcess.Timeout(5));
        await Task.Delay(1000);
        Assert.True(Directory.GetFiles(Path.Combine(to, "big")).Length < 300);
    }
}
