using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using DokanNet;
using Foundation.RemoteDrive.Cache;
using Foundation.S3.Auth;
using Foundation.S3.Drive.Cache;
using Foundation.S3.Drive.SoftDelete;
using Foundation.S3.Drive.WriteBack;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using FileAccess = DokanNet.FileAccess;

namespace Foundation.S3.Drive.Tests;

/// <summary>The part of IDokanFileInfo the Dokan driver would fill in for one handle.</summary>
internal sealed class FakeFileInfo : IDokanFileInfo
{
    public object? Context { get; set; }
    public bool DeletePending { get; set; }
    public bool IsDirectory { get; set; }
    public bool NoCache => false;
    public bool PagingIo => false;
    public int ProcessId => Environment.ProcessId;
    public bool SynchronousIo => false;
    public bool WriteToEndOfFile => false;
    public WindowsIdentity GetRequestor() => null!;
    public bool TryResetTimeout(int milliseconds) => true;
}

/// <summary>
/// Plays the Dokan driver against the loopback s3rver (TEST_S3_*): each test gets its own bucket,
/// mounted at its root through the part's own AddS3Drive.
/// </summary>
public sealed class S3DriveTests : IAsyncLifetime
{
    private static readonly string Endpoint = Env("TEST_S3_ENDPOINT", "http://127.0.0.1:4568");
    private static readonly string AccessKey = Env("TEST_S3_ACCESS_KEY", "S3RVER");
    private static readonly string SecretKey = Env("TEST_S3_SECRET_KEY", "S3RVER");
    private const int MiB = 1024 * 1024;

    private readonly string _bucket = "d" + Guid.NewGuid().ToString("N");
    private readonly string _cache = Path.Combine(Path.GetTempPath(), "s3-drive-" + Guid.NewGuid().ToString("N"));
    private readonly S3Client _s3 = new(new S3ClientOptions { Endpoint = Endpoint, AccessKeyId = AccessKey, SecretAccessKey = SecretKey });
    private readonly List<ServiceProvider> _providers = new();

    private static string Env(string name, string fallback) => Environment.GetEnvironmentVariable(name) is { Length: > 0 } v ? v : fallback;

    public async Task InitializeAsync()
    {
        using var http = new HttpClient();
        var create = new HttpRequestMessage(HttpMethod.Put, $"{Endpoint.TrimEnd('/')}/{_bucket}");
        await SigV4Signer.SignAsync(create, AccessKey, SecretKey, "us-east-1", "s3", DateTime.UtcNow);
        (await http.SendAsync(create)).EnsureSuccessStatusCode();
    }

    public async Task DisposeAsync()
    {
        foreach (var sp in _providers) await sp.DisposeAsync();
        _s3.Dispose();
        try { Directory.Delete(_cache, true); } catch { }
    }

    private ServiceProvider Mount(Action<S3DriveOptions>? configure = null)
    {
        var options = new S3DriveOptions
        {
            MountId = "m" + _providers.Count,
            MountPoint = "S:",
            Bucket = _bucket,
            S3 = new S3ClientOptions { Endpoint = Endpoint, AccessKeyId = AccessKey, SecretAccessKey = SecretKey },
            CacheRoot = Path.Combine(_cache, "m" + _providers.Count),
            ChunkSize = MiB,
        };
        configure?.Invoke(options);
        var sp = new ServiceCollection().AddLogging().AddS3Drive(options).BuildServiceProvider();
        _providers.Add(sp);
        return sp;
    }

    private static S3DokanOperations Ops(ServiceProvider sp) => sp.GetRequiredService<S3DokanOperations>();

    private static NtStatus Open(S3DokanOperations ops, string path, FileMode mode, FileAccess access, out FakeFileInfo info)
    {
        info = new FakeFileInfo();
        return ops.CreateFile(path, access, FileShare.Read, mode, FileOptions.None, FileAttributes.Normal, info);
    }

    private static void Close(S3DokanOperations ops, string path, FakeFileInfo info)
    {
        ops.Cleanup(path, info);
        ops.CloseFile(path, info);
    }

    private static List<string> List(S3DokanOperations ops, string dir)
    {
        Assert.Equal(DokanResult.Success, Open(ops, dir, FileMode.Open, FileAccess.ReadData, out var info));
        Assert.Equal(DokanResult.Success, ops.FindFiles(dir, out var files, info));
        Close(ops, dir, info);
        return files.Select(f => f.FileName).Order(StringComparer.Ordinal).ToList();
    }

    private Task Put(string key, string text) => _s3.PutObjectAsync(_bucket, key, Encoding.UTF8.GetBytes(text));
    private async Task<string> Text(string key) => Encoding.UTF8.GetString(await _s3.GetObjectBytesAsync(_bucket, key));
    private async Task<bool> Exists(string key) => (await _s3.HeadObjectAsync(_bucket, key)).Exists;

    private static async Task Until(Func<bool> condition)
    {
        var sw = Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(sw.Elapsed < TimeSpan.FromSeconds(20), "timed out");
            await Task.Delay(50);
        }
    }

    [Fact]
    public async Task Listing_IsSeededLazily_HeadFindsLateKeys_MissesAreRemembered()
    {
        await Put("a.txt", "hello");
        await Put("sub/b.txt", "b");
        var ops = Ops(Mount());

        Assert.Equal(DokanResult.Success, Open(ops, "\\", FileMode.Open, FileAccess.ReadData, out var root));
        Assert.True(root.IsDirectory);
        Assert.Equal(DokanResult.Success, ops.FindFiles("\\", out var files, root));
        var a = files.Single(f => f.FileName == "a.txt");
        Assert.Equal(5, a.Length);
        Assert.True(files.Single(f => f.FileName == "sub").Attributes.HasFlag(FileAttributes.Directory));
        Assert.Equal(new[] { "b.txt" }, List(ops, "\\sub"));

        // Within the listing TTL the root is not listed again; a key added meanwhile is found by HEAD.
        await Put("late.txt", "late!");
        Assert.Equal(new[] { "a.txt", "sub" }, List(ops, "\\"));
        Assert.Equal(DokanResult.Success, ops.GetFileInformation("\\late.txt", out var late, new FakeFileInfo()));
        Assert.Equal(5, late.Length);

        // A miss is cached negatively: the object put right after stays unseen for NegativeCacheTtl.
        Assert.Equal(DokanResult.FileNotFound, Open(ops, "\\missing.txt", FileMode.Open, FileAccess.ReadData, out _));
        await Put("missing.txt", "now here");
        Assert.Equal(DokanResult.FileNotFound, ops.GetFileInformation("\\missing.txt", out _, new FakeFileInfo()));
    }

    [Theory]
    [InlineData(ChunkCacheKind.InMemory)]
    [InlineData(ChunkCacheKind.Disk)]
    public async Task ReadFile_RangesAcrossChunksThroughTheCache_ClampedAtEof_DownloadCapHonoured(ChunkCacheKind kind)
    {
        var data = new byte[2 * MiB + 100];
        new Random(7).NextBytes(data);
        await _s3.PutObjectAsync(_bucket, "big.bin", data);
        var sp = Mount(o => { o.ChunkCache = kind; o.MaxDownloadBytesPerSecond = 4 * MiB; });
        var ops = Ops(sp);

        Assert.Equal(DokanResult.Success, Open(ops, "\\big.bin", FileMode.Open, FileAccess.ReadData, out var info));
        var buffer = new byte[64];
        var sw = Stopwatch.StartNew();
        Assert.Equal(DokanResult.Success, ops.ReadFile("\\big.bin", buffer, out int read, MiB - 32, info));
        sw.Stop();
        Assert.Equal(64, read);
        Assert.Equal(data.AsSpan(MiB - 32, 64).ToArray(), buffer);
        // Two whole 1 MiB chunks were fetched at 4 MiB/s.
        Assert.True(sw.Elapsed >= TimeSpan.FromMilliseconds(400), $"read took {sw.Elapsed}");
        Assert.Equal(2L * MiB, await sp.GetRequiredService<IChunkCache>().GetSizeBytesAsync());

        // Served from the cache: the object changes remotely, the handle still reads its version.
        await _s3.PutObjectAsync(_bucket, "big.bin", new byte[data.Length]);
        Assert.Equal(DokanResult.Success, ops.ReadFile("\\big.bin", buffer, out read, MiB - 32, info));
        Assert.Equal(data.AsSpan(MiB - 32, 64).ToArray(), buffer);

        Assert.Equal(DokanResult.Success, ops.ReadFile("\\big.bin", buffer, out read, data.Length - 10, info));
        Assert.Equal(10, read);
        Assert.Equal(DokanResult.Success, ops.ReadFile("\\big.bin", buffer, out read, data.Length, info));
        Assert.Equal(0, read);
        Close(ops, "\\big.bin", info);
    }

    [Fact]
    public async Task NewFile_IsUploadedByTheWriteBackQueue()
    {
        var sp = Mount();
        var ops = Ops(sp);
        var queue = sp.GetRequiredService<WriteBackQueue>();
        var done = new TaskCompletionSource<DirtyWriteRecord>(TaskCreationOptions.RunContinuationsAsynchronously);
        queue.EntryCompleted += r => done.TrySetResult(r);
        await queue.StartAsync(CancellationToken.None);

        Assert.Equal(DokanResult.Success, Open(ops, "\\new.txt", FileMode.CreateNew, FileAccess.GenericWrite, out var info));
        Assert.Equal(DokanResult.Success, ops.WriteFile("\\new.txt", Encoding.UTF8.GetBytes("hello"), out int written, 0, info));
        Close(ops, "\\new.txt", info);
        var rec = await done.Task.WaitAsync(TimeSpan.FromSeconds(20));
        await queue.StopAsync(CancellationToken.None);

        Assert.Equal("hello", await Text("new.txt"));
        var inode = await sp.GetRequiredService<IMetadataCache>().TryGetAsync("new.txt");
        Assert.Equal((await _s3.HeadObjectAsync(_bucket, "new.txt")).ETag!.Trim('"'), inode!.Etag);
        Assert.False(inode.Dirty);
        Assert.False(File.Exists(rec.ScratchPath));
        Assert.Empty(await sp.GetRequiredService<IMetadataCache>().ListDirtyAsync());
        Assert.False(queue.HasOutstandingWork);
    }

    [Fact]
    public async Task NewEmptyFile_ClosedWithoutAWrite_IsUploaded()
    {
        var ops = Ops(Mount(o => o.SyncOnClose = true));

        Assert.Equal(DokanResult.Success, Open(ops, "\\empty.txt", FileMode.CreateNew, FileAccess.GenericWrite, out var info));
        Close(ops, "\\empty.txt", info);

        Assert.True(await Exists("empty.txt"));
        Assert.Equal("", await Text("empty.txt"));
    }

    [Fact]
    public async Task LargeWrite_OnClose_GoesUpAsMultipart()
    {
        var data = new byte[6 * MiB + 5];
        new Random(3).NextBytes(data);
        var sp = Mount(o => { o.SyncOnClose = true; o.MaxUploadBytesPerSecond = 24 * MiB; });
        var ops = Ops(sp);

        Assert.Equal(DokanResult.Success, Open(ops, "\\big.bin", FileMode.CreateNew, FileAccess.GenericWrite, out var info));
        for (int off = 0; off < data.Length; off += MiB)
            Assert.Equal(DokanResult.Success, ops.WriteFile("\\big.bin", data.AsSpan(off, Math.Min(MiB, data.Length - off)).ToArray(), out _, off, info));
        var sw = Stopwatch.StartNew();
        Close(ops, "\\big.bin", info);   // over the 5 MiB part floor: two parts, read at 24 MiB/s
        Assert.True(sw.Elapsed >= TimeSpan.FromMilliseconds(200), $"upload took {sw.Elapsed}");

        var head = await _s3.HeadObjectAsync(_bucket, "big.bin");
        Assert.Equal(data.Length, head.ContentLength);
        Assert.Equal(data, await _s3.GetObjectBytesAsync(_bucket, "big.bin"));
        Assert.Equal(head.ETag!.Trim('"'), (await sp.GetRequiredService<IMetadataCache>().TryGetAsync("big.bin"))!.Etag);
    }

    [Fact]
    public async Task PartialWrite_KeepsTheRemoteRest_RemoteChangeGoesToAConflictedCopy()
    {
        await Put("doc.txt", "hello world");
        await Put("race.txt", "mine");
        var ops = Ops(Mount(o => o.SyncOnClose = true));

        Assert.Equal(DokanResult.Success, Open(ops, "\\doc.txt", FileMode.Open, FileAccess.WriteData, out var info));
        Assert.Equal(DokanResult.Success, ops.WriteFile("\\doc.txt", Encoding.UTF8.GetBytes("J"), out _, 0, info));
        Close(ops, "\\doc.txt", info);
        Assert.Equal("Jello world", await Text("doc.txt"));

        Assert.Equal(DokanResult.Success, Open(ops, "\\race.txt", FileMode.Open, FileAccess.WriteData, out info));
        await Put("race.txt", "theirs");
        Assert.Equal(DokanResult.Success, ops.WriteFile("\\race.txt", Encoding.UTF8.GetBytes("MINE!!"), out _, 0, info));
        Close(ops, "\\race.txt", info);

        Assert.Equal("theirs", await Text("race.txt"));
        var keys = (await _s3.ListObjectsV2Async(_bucket)).Contents.Select(c => c.Key).ToList();
        var copy = Assert.Single(keys, k => k.StartsWith("race (Conflicted copy from ") && k.EndsWith(").txt"));
        Assert.Equal("MINE!!", await Text(copy));
    }

    [Fact]
    public async Task MoveFile_CopiesThenDeletes_RefusesCollisionsAndFolders()
    {
        await Put("from.txt", "payload");
        await Put("taken.txt", "x");
        await Put("dir/inner.txt", "i");
        var ops = Ops(Mount());

        Assert.Equal(DokanResult.Success, Open(ops, "\\from.txt", FileMode.Open, FileAccess.GenericRead | FileAccess.Delete, out var info));
        Assert.Equal(DokanResult.FileExists, ops.MoveFile("\\from.txt", "\\taken.txt", false, info));
        Assert.Equal(DokanResult.Success, ops.MoveFile("\\from.txt", "\\to.txt", false, info));
        Close(ops, "\\to.txt", info);

        Assert.Equal("payload", await Text("to.txt"));
        Assert.False(await Exists("from.txt"));
        Assert.Equal(new[] { "dir", "taken.txt", "to.txt" }, List(ops, "\\"));
        Assert.Equal(NtStatus.NotImplemented, ops.MoveFile("\\dir", "\\dir2", false, new FakeFileInfo()));
    }

    [Fact]
    public async Task Delete_GoesToTrashWithManifest_RestoreAndPurge()
    {
        await Put("docs/a.txt", "A");
        await Put("keep.txt", "k");
        var sp = Mount(o => o.IsSoftDeleteEnabled = true);
        var ops = Ops(sp);
        var trash = sp.GetRequiredService<SoftDeleteService>();

        Assert.Equal(DokanResult.Success, Open(ops, "\\docs\\a.txt", FileMode.Open, FileAccess.Delete, out var info));
        Assert.Equal(DokanResult.Success, ops.DeleteFile("\\docs\\a.txt", info));
        info.DeletePending = true;
        Close(ops, "\\docs\\a.txt", info);

        Assert.False(await Exists("docs/a.txt"));
        var entry = Assert.Single(await trash.ListTrashedAsync());
        Assert.Equal(("docs/a.txt", $".trash/data/{entry.Uuid}/docs/a.txt"), (entry.OriginalKey, entry.TrashedKey));
        Assert.True(await Exists($".trash/manifest/{entry.Uuid}.json"));
        Assert.Equal("A", await Text(entry.TrashedKey));
        Assert.Equal(new[] { "keep.txt" }, List(ops, "\\"));
        Assert.Equal(DokanResult.FileNotFound, ops.GetFileInformation("\\docs\\a.txt", out _, new FakeFileInfo()));

        await trash.RestoreAsync(entry.Uuid);
        Assert.Equal("A", await Text("docs/a.txt"));
        Assert.Empty(await trash.ListTrashedAsync());
        Assert.False(await Exists(entry.TrashedKey));
        await Assert.ThrowsAsync<InvalidOperationException>(() => trash.RestoreAsync(entry.Uuid));

        var again = await trash.MoveToTrashAsync("docs/a.txt");
        await trash.PurgePermanentAsync(again.Uuid);
        Assert.Empty(await trash.ListTrashedAsync());
        Assert.False(await Exists(again.TrashedKey));
        await Assert.ThrowsAsync<InvalidOperationException>(() => trash.MoveToTrashAsync(again.TrashedKey));
    }

    [Fact]
    public async Task PurgeExpired_DropsOnlyEntriesPastTheTtl()
    {
        await Put("old.txt", "o");
        await Put("new.txt", "n");
        var trash = Mount(o => { o.IsSoftDeleteEnabled = true; o.SoftDeleteTtlDays = 30; }).GetRequiredService<SoftDeleteService>();
        var old = await trash.MoveToTrashAsync("old.txt");
        var recent = await trash.MoveToTrashAsync("new.txt");
        old.DeletedUtc = DateTime.UtcNow.AddDays(-31);
        await _s3.PutObjectAsync(_bucket, $".trash/manifest/{old.Uuid}.json", System.Text.Json.JsonSerializer.SerializeToUtf8Bytes(old));

        Assert.Equal(1, await trash.PurgeExpiredAsync());

        Assert.Equal(recent.Uuid, Assert.Single(await trash.ListTrashedAsync()).Uuid);
        Assert.False(await Exists(old.TrashedKey));
    }

    [Fact]
    public async Task Delete_WithoutSoftDelete_RemovesTheObject_NonEmptyFolderRefused()
    {
        await Put("gone.txt", "g");
        await Put("full/x.txt", "x");
        var ops = Ops(Mount());

        Assert.Equal(DokanResult.Success, Open(ops, "\\gone.txt", FileMode.Open, FileAccess.Delete, out var info));
        Assert.Equal(DokanResult.Success, ops.DeleteFile("\\gone.txt", info));
        info.DeletePending = true;
        Close(ops, "\\gone.txt", info);
        Assert.False(await Exists("gone.txt"));
        Assert.Empty((await _s3.ListObjectsV2Async(_bucket, ".trash/")).Contents);

        Assert.Equal(DokanResult.Success, Open(ops, "\\full", FileMode.Open, FileAccess.Delete, out var dir));
        Assert.Equal(DokanResult.DirectoryNotEmpty, ops.DeleteDirectory("\\full", dir));
        Close(ops, "\\full", dir);
    }

    [Fact]
    public async Task ReadOnlyMount_RefusesEveryMutation()
    {
        await Put("r.txt", "r");
        var ops = Ops(Mount(o => o.ReadOnly = true));

        Assert.Equal(DokanResult.AccessDenied, Open(ops, "\\n.txt", FileMode.CreateNew, FileAccess.GenericWrite, out _));
        Assert.Equal(DokanResult.AccessDenied, Open(ops, "\\r.txt", FileMode.Open, FileAccess.WriteData, out _));
        Assert.Equal(DokanResult.Success, Open(ops, "\\r.txt", FileMode.Open, FileAccess.ReadData, out var info));
        Assert.Equal(DokanResult.AccessDenied, ops.WriteFile("\\r.txt", new byte[1], out _, 0, info));
        Assert.Equal(DokanResult.AccessDenied, ops.MoveFile("\\r.txt", "\\s.txt", false, info));
        Assert.Equal(DokanResult.Success, ops.GetFileInformation("\\r.txt", out var fi, info));
        Assert.True(fi.Attributes.HasFlag(FileAttributes.ReadOnly));
    }

    [Fact]
    public async Task Crawler_IndexesTheWholeTree_AndFullSyncWarmsEveryFile()
    {
        // s3rver only reports a common prefix that holds an object one level down, so every level has one.
        await Put("top.txt", "12345");
        await Put("a/1.txt", "1");
        await Put("a/b/2.txt", "22");
        await Put("a/b/c/deep.txt", "abc");
        await Put(".trash/stray.txt", "{}");
        var sp = Mount(o => { o.SyncMode = CacheSyncMode.FullSync; o.SyncReListInterval = TimeSpan.FromMinutes(10); });
        var crawler = sp.GetRequiredService<BucketCrawler>();
        var meta = sp.GetRequiredService<IMetadataCache>();

        await crawler.StartAsync(CancellationToken.None);
        await Until(() => crawler.GetProgressSnapshot() is { Phase: CrawlerPhase.Idle, LastListedUtc: not null });
        await crawler.StopAsync(CancellationToken.None);

        Assert.Equal("deep.txt", Assert.Single(await meta.ListChildrenAsync("a/b/c/")).Name);
        Assert.Equal(new[] { "a", "top.txt" }, (await meta.ListChildrenAsync("")).Select(r => r.Name).Order(StringComparer.Ordinal));
        var p = crawler.GetProgressSnapshot();
        Assert.Equal((4L, 4L, 11L, 11L), (p.KeysSeen, p.KeysWarmed, p.BytesWarmed, p.BytesEstimatedTotal));
        Assert.Equal(11L, await sp.GetRequiredService<IChunkCache>().GetSizeBytesAsync());
    }

#if WINDOWS
    // The Cloud Files provider's callbacks are called with hand-made callback info. Its replies to
    // cldapi fail (no sync root is connected) and are dropped, as on a lost connection.
    private static readonly Type Cf = typeof(S3DriveOptions).Assembly.GetType("Foundation.S3.Drive.CloudFiles.S3CloudFilesProvider", true)!;
    private static Type CfType(string name) => Cf.Assembly.GetType("Foundation.S3.Drive.CloudFiles.Interop." + name, true)!;
    private static object? CfCall(object provider, string method, params object[] args) =>
        Cf.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(provider, args);

    private static object CloudFiles(ServiceProvider sp, string syncRoot)
    {
        sp.GetRequiredService<S3DriveOptions>().SyncRootPath = syncRoot;
        return Activator.CreateInstance(Cf, sp.GetRequiredService<S3DriveOptions>(), sp.GetRequiredService<S3Client>(),
            sp.GetRequiredService<IChunkCache>(), sp.GetRequiredService<IMetadataCache>(), sp.GetRequiredService<BucketSeeder>(),
            sp.GetRequiredService<WriteBackQueue>(), sp.GetRequiredService<SoftDeleteService>(), null, null)!;
    }

    /// <summary>Callback info for the placeholder at <paramref name="path"/> created for the key <paramref name="identity"/>.</summary>
    private static object CfInfo(string path, string identity)
    {
        var info = Activator.CreateInstance(CfType("CF_CALLBACK_INFO"))!;
        var id = Encoding.Unicode.GetBytes(identity);
        var idPtr = Marshal.AllocHGlobal(id.Length);
        Marshal.Copy(id, 0, idPtr, id.Length);
        info.GetType().GetField("NormalizedPath")!.SetValue(info, Marshal.StringToHGlobalUni(path));
        info.GetType().GetField("FileIdentity")!.SetValue(info, idPtr);
        info.GetType().GetField("FileIdentityLength")!.SetValue(info, (uint)id.Length);
        return info;
    }

    private static object CfRename(string target, bool isDirectory)
    {
        var p = Activator.CreateInstance(CfType("CF_CALLBACK_PARAMETERS"))!;
        var rename = Activator.CreateInstance(CfType("NOTIFY_RENAME_PARAMS"))!;
        rename.GetType().GetField("Flags")!.SetValue(rename, isDirectory ? 7u : 6u);   // source and target in the sync root
        rename.GetType().GetField("TargetPath")!.SetValue(rename, (nint)Marshal.StringToHGlobalUni(target));
        p.GetType().GetField("NotifyRename")!.SetValue(p, rename);
        return p;
    }

    private async Task UntilAsync(Func<Task<bool>> condition)
    {
        var sw = Stopwatch.StartNew();
        while (!await condition())
        {
            Assert.True(sw.Elapsed < TimeSpan.FromSeconds(20), "timed out");
            await Task.Delay(50);
        }
    }

    [Theory]
    [InlineData("")]
    [InlineData("\\Users\\me\\Drive")]   // cfapi's form: from the volume root, sync root folder included
    public async Task CloudFiles_RenamedFile_IsDeletedUnderItsNewKey_FolderRenameRefused(string volumeFolder)
    {
        await Put("a.txt", "A");
        await Put("dir/in.txt", "I");
        var sp = Mount();
        var meta = sp.GetRequiredService<IMetadataCache>();
        await meta.UpsertAsync(new InodeRecord { Key = "a.txt", ParentPrefix = "", Name = "a.txt", Size = 1 });
        await meta.UpsertAsync(new InodeRecord { Key = "dir", ParentPrefix = "", Name = "dir", IsDirectory = true });
        var cf = CloudFiles(sp, volumeFolder.Length > 0 ? "/Users\\me\\Drive" : Path.Combine(_cache, "root"));

        CfCall(cf, "OnNotifyRename", CfInfo(volumeFolder + "\\a.txt", "a.txt"), CfRename(volumeFolder + "\\b.txt", false));
        await UntilAsync(async () => await Exists("b.txt") && !await Exists("a.txt"));
        // The placeholder keeps the identity it was created with ("a.txt").
        CfCall(cf, "OnNotifyDelete", CfInfo(volumeFolder + "\\b.txt", "a.txt"), Activator.CreateInstance(CfType("CF_CALLBACK_PARAMETERS"))!);
        await UntilAsync(async () => !await Exists("b.txt"));

        CfCall(cf, "OnNotifyRename", CfInfo(volumeFolder + "\\dir", "dir"), CfRename(volumeFolder + "\\dir2", true));
        await Task.Delay(500);
        Assert.NotNull(await meta.TryGetAsync("dir"));
        Assert.Equal(new[] { "dir/in.txt" }, (await _s3.ListObjectsV2Async(_bucket)).Contents.Select(c => c.Key));
    }

    [Fact]
    public async Task CloudFiles_FetchPastTheRemoteEnd_FailsInsteadOfEndingAsDone()
    {
        await Put("short.txt", "abc");   // the placeholder still has the object's old, longer size
        var cf = CloudFiles(Mount(), Path.Combine(_cache, "root"));

        var fetch = (Task<long>)CfCall(cf, "StreamRangeAsync", Activator.CreateInstance(CfType("CF_CONNECTION_KEY"))!,
            Activator.CreateInstance(CfType("CF_CALLBACK_INFO"))!, "short.txt", 4096L, 4096L, CancellationToken.None)!;
        await Assert.ThrowsAsync<IOException>(() => fetch);
    }
#endif
}
