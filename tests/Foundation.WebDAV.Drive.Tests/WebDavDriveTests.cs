/*
 * Tests a Dokan file-system layer over a WebDAV server by calling its operations directly, with
 * FakeFileInfo standing in for the per-handle state the driver would keep. Each test gets its own
 * server folder and a temporary local cache directory. Mount builds a separate service provider
 * per drive and records it, so DisposeAsync can release every mount before removing the folder and
 * cache. Tests cover listing, chunked reads served from cache, write-back and sync-on-close
 * uploads, moves, deferred deletes, and write leases under three lock managers.
 * BouncerServerFixture runs one lock server for the whole class.
 */
using System.Net;
using System.Net.Sockets;
using System.Security.Principal;
using System.Text;
using DokanNet;
using Foundation.DocStore;
using Foundation.Networking.Bouncer;
using Foundation.RemoteDrive.Cache;
using Foundation.RemoteDrive.FileHandles;
using Foundation.RemoteDrive.Locking;
using Foundation.WebDAV.Client;
using Foundation.WebDAV.Client.Auth;
using Foundation.WebDAV.Drive.WriteBack;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using FileAccess = DokanNet.FileAccess;

namespace Foundation.WebDAV.Drive.Tests;

/// <summary>The part of IDokanFileInfo the Dokan driver would fill in for one handle.</summary>
internal sealed class FakeFileInfo : IDokanFileInfo
{
    /// <summary>
    /// Operations store their per-handle object here, and tests cast it back to FileContext to
    /// inspect leases, dirtiness and the remote key.
    /// </summary>
    public object? Context { get; set; }
    /// <summary>
    /// Tests set this by hand before Cleanup to act as the driver's delete-on-close flag.
    /// </summary>
    public bool DeletePending { get; set; }
    public bool IsDirectory { get; set; }
    public bool NoCache => false;
    public bool PagingIo => false;
    public int ProcessId => Environment.ProcessId;
    public bool SynchronousIo => false;
    public bool WriteToEndOfFile => false;
    /// <summary>
    /// Returns null, so only code paths that never ask for the requesting identity can use this
    /// fake.
    /// </summary>
    public WindowsIdentity GetRequestor() => null!;
    public bool TryResetTimeout(int milliseconds) => true;
}

/// <summary>Starts the Bouncer stand-in on a free loopback port.</summary>
public sealed class BouncerServerFixture : IAsyncLifetime
{
    private WebApplication? _app;
    public string BaseUrl { get; private set; } = "";

    public async Task InitializeAsync()
    {
        // Binding to port 0 makes the OS choose a free loopback port. The listener is stopped
        // straight away so the server can bind that same port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        BaseUrl = $"http://127.0.0.1:{port}/";
        // The chosen port goes to the server as a command-line style argument, and BaseUrl is
        // built from the same number.
        _app = BouncerServer.ServerApp.Build(new[] { "--port", port.ToString() });
        await _app.StartAsync();
    }

    /// <summary>
    /// Assumes InitializeAsync ran first, since _app is only set there.
    /// </summary>
    public async Task DisposeAsync() => await _app!.DisposeAsync();
}

/// <summary>
/// Plays the Dokan driver against the loopback webdav-server (TEST_WEBDAV_*): each test gets its
/// own sub-folder, which is the drive's RootPrefix.
/// </summary>
public sealed class WebDavDriveTests : IClassFixture<BouncerServerFixture>, IAsyncLifetime
{
    /// <summary>
    /// Settings come from TEST_WEBDAV_* environment variables. When a variable is unset or empty,
    /// the local default is used.
    /// </summary>
    private static readonly string Url = Env("TEST_WEBDAV_URL", "http://127.0.0.1:1900/");
    private static readonly string User = Env("TEST_WEBDAV_USER", "tester");
    private static readonly string Password = Env("TEST_WEBDAV_PASSWORD", "secret");

    private readonly BouncerServerFixture _bouncer;
    /// <summary>
    /// xUnit creates a new class instance for each test, so every test gets a fresh folder name.
    /// The trailing slash makes it a collection path that names can be appended to.
    /// </summary>
    private readonly string _folder = "drive-" + Guid.NewGuid().ToString("N") + "/";
    /// <summary>
    /// Local cache root for this instance, and each mount uses a sub-folder named by its mount id.
    /// </summary>
    private readonly string _cache = Path.Combine(Path.GetTempPath(), "webdav-drive-" + Guid.NewGuid().ToString("N"));
    private readonly WebDavClient _dav;
    /// <summary>
    /// Every provider built by Mount is kept here so DisposeAsync can dispose it.
    /// </summary>
    private readonly List<ServiceProvider> _providers = new();

    public WebDavDriveTests(BouncerServerFixture bouncer)
    {
        _bouncer = bouncer;
        _dav = new WebDavClient(new WebDavClientOptions
        {
            BaseAddress = new Uri(Url),
            InnerHandler = new BasicAuthHandler(User, Password) { InnerHandler = new SocketsHttpHandler() },
        });
    }

    /// <summary>
    /// The test's folder must exist on the server before any Put or Mount that uses it as a prefix.
    /// </summary>
    public Task InitializeAsync() => _dav.CreateCollectionAsync(_folder);

    public async Task DisposeAsync()
    {
        // Providers are disposed first, which disposes the services they built, before the remote
        // folder and local cache are removed.
        foreach (var sp in _providers) await sp.DisposeAsync();
        // Cleanup is best effort: a failed delete is ignored so the client is still disposed and
        // the cache directory still removed.
        try { await _dav.DeleteAsync(_folder); } catch { }
        _dav.Dispose();
        try { Directory.Delete(_cache, true); } catch { }
    }

    /// <summary>
    /// The property pattern treats an empty value like a missing one, so the fallback is used for
    /// both.
    /// </summary>
    private static string Env(string name, string fallback)
        => Environment.GetEnvironmentVariable(name) is { Length: > 0 } v ? v : fallback;

    /// <summary>One mounted drive, wired by the part's own AddWebDavDrive.</summary>
    private ServiceProvider Mount(string mountId = "m1", ChunkCacheKind cache = ChunkCacheKind.InMemory,
        bool syncOnClose = false, ILockManager? locks = null)
    {
        // Every call builds a separate container. Two mounts with different ids share the server
        // folder but have separate cache roots.
        var services = new ServiceCollection().AddLogging();
        services.AddWebDavDrive(new WebDavDriveOptions
        {
            MountId = mountId,
            MountPoint = "X:",
            BaseUrl = new Uri(Url),
            RootPrefix = _folder,
            Username = User,
            Password = Password,
            CacheRoot = Path.Combine(_cache, mountId),
            ChunkCache = cache,
            ChunkSize = 65_536,
            SyncOnClose = syncOnClose,
        });
        // Registered after AddWebDavDrive, so a container resolving a single ILockManager gets
        // this instance. This lets two mounts share one lock manager.
        if (locks is not null) services.AddSingleton(locks);
        var sp = services.BuildServiceProvider();
        // Recorded so the provider is disposed when the test ends.
        _providers.Add(sp);
        return sp;
    }

    private static WebDavDokanOperations Ops(ServiceProvider sp) => sp.GetRequiredService<WebDavDokanOperations>();

    private static NtStatus Open(WebDavDokanOperations ops, string path, FileMode mode, FileAccess access, out FakeFileInfo info)
    {
        info = new FakeFileInfo();
        // Every handle is opened with FileShare.Read, normal attributes and no options. Only path,
        // mode and access vary.
        return ops.CreateFile(path, access, FileShare.Read, mode, FileOptions.None, FileAttributes.Normal, info);
    }

    /// <summary>
    /// Writes straight to the server, bypassing the drive, so the drive sees the file as
    /// pre-existing remote content.
    /// </summary>
    private Task Put(string name, byte[] body) => _dav.PutAsync(_folder + name, new MemoryStream(body), body.Length);

    private async Task<string> GetText(string name)
    {
        using var resp = await _dav.GetAsync(_folder + name);
        return await resp.Content.ReadAsStringAsync();
    }

    [Fact]
    public async Task FindFiles_ListsTheRootPrefixFolder()
    {
        await Put("a.txt", Encoding.UTF8.GetBytes("hello"));
        await _dav.CreateCollectionAsync(_folder + "sub/");
        var ops = Ops(Mount());

        // The drive's root path maps onto the RootPrefix folder, so opening it must report a
        // directory.
        Assert.Equal(DokanResult.Success, Open(ops, "\\", FileMode.Open, FileAccess.ReadData, out var info));
        Assert.True(info.IsDirectory);
        Assert.Equal(DokanResult.Success, ops.FindFiles("\\", out var files, info));

        var byName = files.OrderBy(f => f.FileName).ToList();
        // Listing is sorted first because the order of FindFiles results is not asserted.
        Assert.Equal(new[] { "a.txt", "sub" }, byName.Select(f => f.FileName));
        // "hello" encodes to 5 bytes in UTF-8.
        Assert.Equal(5, byName[0].Length);
        Assert.True(byName[1].Attributes.HasFlag(FileAttributes.Directory));
    }

    [Theory, InlineData(ChunkCacheKind.InMemory), InlineData(ChunkCacheKind.Disk)]
    public async Task ReadFile_AcrossChunks_IsServedFromTheChunkCache(ChunkCacheKind kind)
    {
        var body = new byte[100_000];
        // Fixed seed, so the content is the same on every run.
        new Random(7).NextBytes(body);
        await Put("big.bin", body);
        var sp = Mount(cache: kind);
        var ops = Ops(sp);
        Assert.Equal(DokanResult.Success, Open(ops, "\\big.bin", FileMode.Open, FileAccess.ReadData, out var info));

        var buffer = new byte[40_000];
        // Reading 40_000 bytes at offset 50_000 covers 50_000–89_999, which crosses the 65_536
        // chunk boundary, so both chunks are fetched.
        Assert.Equal(DokanResult.Success, ops.ReadFile("\\big.bin", buffer, out var read, 50_000, info));
        Assert.Equal(body[50_000..90_000], buffer[..read]);
        // Both chunks together hold the whole file: 65_536 + 34_464 = 100_000 bytes.
        Assert.Equal(100_000, await sp.GetRequiredService<IChunkCache>().GetSizeBytesAsync());

        // Gone from the server: the same handle still reads the cached chunks.
        await _dav.DeleteAsync(_folder + "big.bin");
        // Offset 0 falls in the first chunk, which is already cached, so the read succeeds without
        // the server copy.
        Assert.Equal(DokanResult.Success, ops.ReadFile("\\big.bin", buffer, out read, 0, info));
        Assert.Equal(body[..40_000], buffer[..read]);
        // Reading at the end of the file gives no bytes and no error.
        Assert.Equal(DokanResult.Success, ops.ReadFile("\\big.bin", buffer, out read, 100_000, info));
        Assert.Equal(0, read);
    }

    [Fact]
    public async Task DiskCache_WarmingANewerVersion_ReplacesTheChunkInTheByteCount()
    {
        var key = _folder + "v.bin";
        await Put("v.bin", new byte[1000]);
        // The ETag identifies the version, and the chunk cache keys content by both key and ETag.
        var etag1 = (await _dav.StatAsync(key))!.ETag!;
        var cache = Mount(cache: ChunkCacheKind.Disk).GetRequiredService<IChunkCache>();
        var buffer = new byte[1000];
        // ReadAsync writes through a raw address, so the buffer is pinned to keep the GC from
        // moving it. It is freed in finally even if the assertion fails.
        var pin = System.Runtime.InteropServices.GCHandle.Alloc(buffer, System.Runtime.InteropServices.GCHandleType.Pinned);
        try { Assert.Equal(1000, await cache.ReadAsync(key, etag1, 0, 1000, pin.AddrOfPinnedObject())); }
        finally { pin.Free(); }

        await Put("v.bin", new byte[600]);
        var etag2 = (await _dav.StatAsync(key))!.ETag!;
        Assert.NotEqual(etag1, etag2);
        // Warming with the newer ETag stores the 600-byte version.
        Assert.Equal(WarmResult.Warmed, await cache.WarmAsync(key, etag2, 0, 600));
        // 600, not 1_600: the older 1_000-byte chunk for the same key no longer counts once the
        // new version is warmed.
        Assert.Equal(600, await cache.GetSizeBytesAsync());
        await cache.InvalidateAsync(key);
        // Invalidating the key removes every cached byte for it.
        Assert.Equal(0, await cache.GetSizeBytesAsync());
    }

    [Fact]
    public async Task WriteFile_NewFile_IsPutByTheWriteBackQueue()
    {
        var sp = Mount();
        var queue = sp.GetRequiredService<WebDavWriteBackQueue>();
        // Continuations run asynchronously, so the awaiting test does not resume inline on the
        // thread that raises EntryCompleted.
        var done = new TaskCompletionSource<DirtyWriteRecord>(TaskCreationOptions.RunContinuationsAsynchronously);
        // TrySetResult keeps only the first completed entry, and later events are ignored.
        queue.EntryCompleted += r => done.TrySetResult(r);
        // The queue only uploads while started. The test starts it by hand and stops it at the
        // end.
        await queue.StartAsync(CancellationToken.None);
        var ops = Ops(sp);

        Assert.Equal(DokanResult.Success, Open(ops, "\\new.txt", FileMode.CreateNew, FileAccess.WriteData, out var info));
        var text = Encoding.UTF8.GetBytes("hello drive");
        Assert.Equal(DokanResult.Success, ops.WriteFile("\\new.txt", text, out var written, 0, info));
        Assert.Equal(text.Length, written);
        ops.Cleanup("\\new.txt", info);
        // Cleanup then CloseFile is the order the driver uses when a handle is released. The
        // queued upload follows the close.
        ops.CloseFile("\\new.txt", info);

        // WaitAsync throws TimeoutException if no entry completes within 15 seconds.
        var rec = await done.Task.WaitAsync(TimeSpan.FromSeconds(15));
        Assert.Equal(_folder + "new.txt", rec.Key);
        Assert.Equal("hello drive", await GetText("new.txt"));
        var inode = await sp.GetRequiredService<IMetadataCache>().TryGetAsync(_folder + "new.txt");
        // After the upload the metadata entry is no longer dirty and records the written length,
        // and the dirty list is empty.
        Assert.False(inode!.Dirty);
        Assert.Equal(text.Length, inode.Size);
        Assert.Empty(await sp.GetRequiredService<IMetadataCache>().ListDirtyAsync());
        await queue.StopAsync(CancellationToken.None);
    }

    [Fact]
    public async Task NewEmptyFile_ClosedWithoutAWrite_IsPut()
    {
        // With SyncOnClose set, the upload happens during the close calls, and no write-back queue
        // is started.
        var ops = Ops(Mount(syncOnClose: true));

        Assert.Equal(DokanResult.Success, Open(ops, "\\empty.txt", FileMode.CreateNew, FileAccess.WriteData, out var info));
        ops.Cleanup("\\empty.txt", info);
        ops.CloseFile("\\empty.txt", info);

        // A file created and closed with no write still appears on the server, as zero bytes.
        Assert.NotNull(await _dav.StatAsync(_folder + "empty.txt"));
        Assert.Equal("", await GetText("empty.txt"));
    }

    [Fact]
    public async Task WriteFile_PartialOverwrite_KeepsServerContent_AndSyncOnCloseUploads()
    {
        await Put("doc.txt", Encoding.UTF8.GetBytes("0123456789"));
        var ops = Ops(Mount(syncOnClose: true));
        Assert.Equal(DokanResult.Success, Open(ops, "\\doc.txt", FileMode.Open, FileAccess.ReadData | FileAccess.WriteData, out var info));

        // Writing "AB" at offset 3 replaces the bytes at indexes 3 and 4 only, so "0123456789"
        // becomes "012AB56789". The untouched bytes still come from the server copy.
        Assert.Equal(DokanResult.Success, ops.WriteFile("\\doc.txt", Encoding.UTF8.GetBytes("AB"), out _, 3, info));
        var buffer = new byte[32];
        Assert.Equal(DokanResult.Success, ops.ReadFile("\\doc.txt", buffer, out var read, 0, info));
        Assert.Equal("012AB56789", Encoding.UTF8.GetString(buffer, 0, read));

        ops.Cleanup("\\doc.txt", info);
        // Cleanup alone is enough: with SyncOnClose the upload has finished before Cleanup
        // returns.
        Assert.Equal("012AB56789", await GetText("doc.txt"));
        // The handle's context is cleared of its dirty flag once uploaded.
        Assert.False(((FileContext)info.Context!).Dirty);
    }

    [Fact]
    public async Task MoveFile_RenamesOnServer_AndRefusesExistingTargetWithoutReplace()
    {
        await Put("a.txt", Encoding.UTF8.GetBytes("a"));
        await Put("b.txt", Encoding.UTF8.GetBytes("b"));
        var ops = Ops(Mount());
        Assert.Equal(DokanResult.Success, Open(ops, "\\a.txt", FileMode.Open, FileAccess.Delete, out var info));

        Assert.Equal(DokanResult.Success, ops.MoveFile("\\a.txt", "\\c.txt", false, info));
        // A successful move also re-points the open handle's context at the new remote key.
        Assert.Equal(_folder + "c.txt", ((FileContext)info.Context!).Key);
        Assert.Equal("a", await GetText("c.txt"));
        await Assert.ThrowsAsync<WebDavNotFoundException>(() => _dav.StatAsync(_folder + "a.txt"));
        // A fresh FakeFileInfo checks the old name without any handle state.
        Assert.Equal(DokanResult.FileNotFound, ops.GetFileInformation("\\a.txt", out _, new FakeFileInfo()));

        // Without the replace flag an existing target is refused. With it, the same move succeeds
        // and overwrites the target's content.
        Assert.Equal(DokanResult.FileExists, ops.MoveFile("\\c.txt", "\\b.txt", false, info));
        Assert.Equal(DokanResult.Success, ops.MoveFile("\\c.txt", "\\b.txt", true, info));
        Assert.Equal("a", await GetText("b.txt"));
    }

    [Fact]
    public async Task Delete_HappensOnCleanup_AndNonEmptyFolderIsRefused()
    {
        await _dav.CreateCollectionAsync(_folder + "sub/");
        await Put("sub/x.txt", Encoding.UTF8.GetBytes("x"));
        var ops = Ops(Mount());

        Assert.Equal(DokanResult.Success, Open(ops, "\\sub\\x.txt", FileMode.Open, FileAccess.Delete, out var info));
        // DeleteFile only approves the delete, so the server copy is still there afterwards.
        Assert.Equal(DokanResult.Success, ops.DeleteFile("\\sub\\x.txt", info));
        Assert.Equal("x", await GetText("sub/x.txt"));

        Assert.Equal(DokanResult.Success, Open(ops, "\\sub", FileMode.Open, FileAccess.Delete, out var dir));
        // The folder still holds x.txt, so deleting it is refused.
        Assert.Equal(NtStatus.DirectoryNotEmpty, ops.DeleteDirectory("\\sub", dir));

        // Setting DeletePending acts as the driver's delete-on-close, and the actual removal
        // happens in Cleanup.
        info.DeletePending = true;
        ops.Cleanup("\\sub\\x.txt", info);
        await Assert.ThrowsAsync<WebDavNotFoundException>(() => _dav.StatAsync(_folder + "sub/x.txt"));
        // The drive also reports the file gone, not only the server.
        Assert.Equal(DokanResult.FileNotFound, Open(ops, "\\sub\\x.txt", FileMode.Open, FileAccess.ReadData, out _));
        // With its only child removed, the same folder handle can now be deleted.
        Assert.Equal(DokanResult.Success, ops.DeleteDirectory("\\sub", dir));
    }

    [Theory, InlineData("memory"), InlineData("local"), InlineData("bouncer")]
    public async Task LockConflict_SecondMountOpensWithoutWriteLease_UntilTheFirstCloses(string kind)
    {
        ILockManager locks;
        // Three lock managers are tested. The "local" one stores locks in a database under this
        // test's cache directory.
        if (kind == "memory") locks = new InMemoryLockManager();
        else if (kind == "bouncer")
            locks = new BouncerLockManager(new BouncerClient(new HttpClient(), new BouncerClientOptions { BaseUrl = _bouncer.BaseUrl }));
        else
        {
            // Opens version 1 of a "Locks" database with an upgrade callback that does nothing.
            var db = await new IDBFactory(_cache).OpenAsync("Locks", 1, (_, _, _) => { });
            var local = new LocalLockManager(db.Result);
            await local.InitializeAsync();
            locks = local;
        }
        await Put("shared.txt", Encoding.UTF8.GetBytes("shared"));
        // Two mounts with different ids share one lock manager, standing for two machines on the
        // same server folder.
        var a = Ops(Mount("A", locks: locks));
        var b = Ops(Mount("B", locks: locks));

        Assert.Equal(DokanResult.Success, Open(a, "\\shared.txt", FileMode.Open, FileAccess.GenericWrite, out var ia));
        // The second writer's open still succeeds, but without a write lease.
        Assert.Equal(DokanResult.Success, Open(b, "\\shared.txt", FileMode.Open, FileAccess.GenericWrite, out var ib));
        var ctxA = (FileContext)ia.Context!;
        var ctxB = (FileContext)ib.Context!;
        Assert.NotNull(ctxA.WriteLeaseId);
        Assert.Null(ctxB.WriteLeaseId);
        // Share mode 0: the local and Bouncer managers also refuse the second open's registration.
        Assert.Equal(kind == "memory", ctxB.LeaseId is not null);

        // A's handle is fully released, and B's first handle is closed, before B opens again and
        // gets the write lease.
        a.Cleanup("\\shared.txt", ia);
        a.CloseFile("\\shared.txt", ia);
        b.CloseFile("\\shared.txt", ib);
        Assert.Equal(DokanResult.Success, Open(b, "\\shared.txt", FileMode.Open, FileAccess.GenericWrite, out var again));
        Assert.NotNull(((FileContext)again.Context!).WriteLeaseId);
        (locks as IDisposable)?.Dispose();
    }
}
