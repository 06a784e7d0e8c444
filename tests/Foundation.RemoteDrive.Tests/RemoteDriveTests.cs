/*
 * Tests path-to-key mapping and three ILockManager implementations: in-memory, DocStore-backed
 * local and Bouncer-backed. Theories pick an implementation by name and run the same lease,
 * byte-range and open rules against each. The Bouncer server runs in-process without a key, and
 * all tests in the class share it. Each test instance uses a fresh GUID key and a fresh temp
 * directory for the local database. Dispose closes the local managers before deleting that
 * directory. One fact checks that two local managers over the same database see each other's
 * leases.
 */
using System.Net;
using System.Net.Sockets;
using Foundation.DocStore;
using Foundation.Networking.Bouncer;
using Foundation.RemoteDrive.Internal;
using Foundation.RemoteDrive.Locking;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace Foundation.RemoteDrive.Tests;

/// <summary>Starts the Bouncer stand-in on a free loopback port.</summary>
public sealed class BouncerServerFixture : IAsyncLifetime
{
    private WebApplication? _app;
    public string BaseUrl { get; private set; } = "";

    public async Task InitializeAsync()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        BaseUrl = $"http://127.0.0.1:{port}/";
        // No --key is passed, matching the clients in Create, which set no ApiKey.
        _app = BouncerServer.ServerApp.Build(new[] { "--port", port.ToString() });
        await _app.StartAsync();
    }

    public async Task DisposeAsync() => await _app!.DisposeAsync();
}

public sealed class KeyMapperTests
{
    [Fact]
    public void MapsWindowsPathsToKeysUnderThePrefixAndBack()
    {
        // The prefix is given with backslashes and separators at both ends, and it maps to
        // "docs/share".
        var m = new KeyMapper("\\docs\\share\\");
        Assert.Equal("docs/share/reports/q1.pdf", m.ToRemoteKey("\\reports\\q1.pdf"));
        // The root maps to the bare prefix without a trailing slash.
        Assert.Equal("docs/share", m.ToRemoteKey("\\"));
        // A trailing backslash becomes a trailing slash, which keeps the folder form of the key.
        Assert.Equal("docs/share/dir/", m.ToRemoteKey("\\dir\\"));

        Assert.Equal("\\reports\\q1.pdf", m.ToWindowsPath("docs/share/reports/q1.pdf"));
        Assert.Equal("\\", m.ToWindowsPath("docs/share"));
        // On the way back a trailing slash is dropped.
        Assert.Equal("\\a\\b", m.ToWindowsPath("docs/share/a/b/"));
        // A key outside the prefix (compared case-sensitively) keeps its full text.
        Assert.Equal("\\Docs\\share\\x", m.ToWindowsPath("Docs/share/x"));

        // ParentPrefixOf keeps everything up to and including the last slash; NameOf keeps what
        // follows, which is empty for a folder key.
        Assert.Equal("a/b/", m.ParentPrefixOf("a/b/c.txt"));
        Assert.Equal("", m.ParentPrefixOf("c.txt"));
        Assert.Equal("c.txt", m.NameOf("a/b/c.txt"));
        Assert.Equal("", m.NameOf("a/b/"));
    }

    [Fact]
    public void EmptyOrSlashOnlyPrefixIsTheRoot()
    {
        // A prefix of only slashes collapses to the empty prefix, so keys are the path without its
        // leading backslash.
        var m = new KeyMapper("//");
        Assert.Equal("", m.ToRemoteKey("\\"));
        Assert.Equal("a/b.txt", m.ToRemoteKey("\\a\\b.txt"));
        Assert.Equal("\\", m.ToWindowsPath(""));
    }
}

/// <summary>The same lock rules through the in-memory, the local (DocStore) and the Bouncer manager.</summary>
public sealed class LockManagerTests : IClassFixture<BouncerServerFixture>, IDisposable
{
    private const uint GenericRead = 0x80000000, GenericWrite = 0x40000000, ShareRead = 1;
    private readonly BouncerServerFixture _bouncer;
    /// <summary>
    /// xUnit creates a new instance for each test, so each test gets its own database directory.
    /// </summary>
    private readonly string _dir = Path.Combine(Path.GetTempPath(), "rd-locks-" + Guid.NewGuid().ToString("N"));
    private readonly List<IDisposable> _open = new();
    // Keys are unique per test so runs against the shared stand-in do not meet.
    private readonly string _key = "file-" + Guid.NewGuid().ToString("N");

    public LockManagerTests(BouncerServerFixture bouncer) => _bouncer = bouncer;

    public void Dispose()
    {
        foreach (var d in _open) d.Dispose();
        // Failures to delete the directory are ignored.
        try { Directory.Delete(_dir, true); } catch { }
    }

    private async Task<LocalLockManager> OpenLocal()
    {
        // Opens the "Locks" database at version 1 with an empty upgrade callback; the manager is
        // disposed in Dispose and must be initialized before use.
        var req = await new IDBFactory(_dir).OpenAsync("Locks", 1, (_, _, _) => { });
        var m = new LocalLockManager(req.Result);
        _open.Add(m);
        await m.InitializeAsync();
        return m;
    }

    /// <summary>
    /// The Bouncer manager gets a new HttpClient and no API key.
    /// </summary>
    private async Task<ILockManager> Create(string kind) => kind switch
    {
        "memory" => new InMemoryLockManager(),
        "local" => await OpenLocal(),
        _ => new BouncerLockManager(new BouncerClient(new HttpClient(), new BouncerClientOptions { BaseUrl = _bouncer.BaseUrl })),
    };

    [Theory, InlineData("memory"), InlineData("local"), InlineData("bouncer")]
    public async Task WriteLease_RefusedToOtherOwner_RenewedForSameOwner_ReleasedOwnerGated(string kind)
    {
        var m = await Create(kind);
        var a = await m.AcquireWriteLeaseAsync(_key, "A", 60);
        var firstExpiry = a.ExpiresUtc;
        // Another owner's request throws instead of returning a refusal.
        await Assert.ThrowsAsync<InvalidOperationException>(() => m.AcquireWriteLeaseAsync(_key, "B"));
        // Owner "a" receives A's lease, so owners match without regard to case in each manager.
        Assert.Equal(a.LeaseId, (await m.AcquireWriteLeaseAsync(_key, "a", 60)).LeaseId);

        // A refresh by a non-owner returns null.
        Assert.Null(await m.RefreshWriteLeaseAsync(a.LeaseId, "B"));
        var refreshed = await m.RefreshWriteLeaseAsync(a.LeaseId, "A", 600);
        Assert.True(refreshed!.ExpiresUtc > firstExpiry.AddSeconds(500));

        Assert.False(await m.ReleaseWriteLeaseAsync(a.LeaseId, "B"));
        Assert.True(await m.ReleaseWriteLeaseAsync(a.LeaseId, "A"));
        Assert.False(await m.ReleaseWriteLeaseAsync(a.LeaseId, "A"));
        var b = await m.AcquireWriteLeaseAsync(_key, "B");
        Assert.NotEqual(a.LeaseId, b.LeaseId);
        // A lease taken after release has a new id and a larger fence token.
        Assert.True(b.FenceToken > a.FenceToken);
    }

    [Theory, InlineData("memory"), InlineData("local"), InlineData("bouncer")]
    public async Task ByteRanges_SharedOverlap_ExclusiveRefused_TouchingAllowed_ExactRelease(string kind)
    {
        var m = await Create(kind);
        // A holds shared 0..99 and B holds shared 50..149; shared ranges may overlap. C's
        // exclusive 120..129 hits B and is refused. C's exclusive 150..159 only touches B's end
        // and is granted. C's shared byte 155 hits C's own exclusive range and is refused.
        Assert.True(await m.TryAcquireByteRangeAsync(_key, 0, 100, false, "A"));
        Assert.True(await m.TryAcquireByteRangeAsync(_key, 50, 100, false, "B"));
        Assert.False(await m.TryAcquireByteRangeAsync(_key, 120, 10, true, "C"));
        Assert.True(await m.TryAcquireByteRangeAsync(_key, 150, 10, true, "C"));
        Assert.False(await m.TryAcquireByteRangeAsync(_key, 155, 1, false, "C"));
        Assert.Equal(3, (await m.GetByteRangesAsync(_key)).Count);

        // A holds 0..99, not 0..49, and B's range starts at 50, so neither release matches and all
        // three ranges stay.
        await m.ReleaseByteRangeAsync(_key, 0, 50, "A");
        await m.ReleaseByteRangeAsync(_key, 0, 100, "B");
        Assert.Equal(3, (await m.GetByteRangesAsync(_key)).Count);
        await m.ReleaseByteRangeAsync(_key, 0, 100, "A");
        var left = await m.GetByteRangesAsync(_key);
        // After A's exact release, B at 50 and C at 150 remain.
        Assert.Equal(new[] { 50L, 150L }, left.Select(r => r.Offset).OrderBy(o => o));
    }

    /// <summary>
    /// checksShare is false for the in-memory manager, which grants the writer despite the readers'
    /// share mode and returns a lease id.
    /// </summary>
    [Theory, InlineData("memory", false), InlineData("local", true), InlineData("bouncer", true)]
    public async Task Opens_ConflictWhenAnOpenHandleDoesNotShareTheAccess(string kind, bool checksShare)
    {
        var m = await Create(kind);
        var a = await m.RegisterOpenAsync(_key, GenericRead, ShareRead, "A");
        var b = await m.RegisterOpenAsync(_key, GenericRead, ShareRead, "B");
        Assert.False(a.ConflictedWithExistingHandle || b.ConflictedWithExistingHandle);

        var c = await m.RegisterOpenAsync(_key, GenericWrite, ShareRead, "C");
        Assert.Equal(checksShare, c.ConflictedWithExistingHandle);
        Assert.Equal(checksShare, c.LeaseId is null);

        await m.ReleaseOpenAsync(a.LeaseId);
        await m.ReleaseOpenAsync(b.LeaseId);
        // Releasing a's handle a second time is harmless.
        await m.ReleaseOpenAsync(a.LeaseId);
        // With every open released, a writer that shares nothing is accepted.
        Assert.False((await m.RegisterOpenAsync(_key, GenericWrite, 0, "C")).ConflictedWithExistingHandle);
    }

    [Fact]
    public async Task Local_StateIsSharedThroughTheDatabaseFile_AndExpiredLeaseGoesToNextOwner()
    {
        // Both managers open the same database directory.
        var first = await OpenLocal();
        var second = await OpenLocal();
        var a = await first.AcquireWriteLeaseAsync(_key, "A", 1);
        await Assert.ThrowsAsync<InvalidOperationException>(() => second.AcquireWriteLeaseAsync(_key, "B"));
        // The second manager's Leases table shows the lease taken through the first.
        Assert.Single(await second.Leases.ToListAsync());

        // 1.2 s is past the 1 s lease.
        await Task.Delay(1200);
        var b = await second.AcquireWriteLeaseAsync(_key, "B");
        // The expired lease passes to B with its LeaseId and FenceToken unchanged; only the owner
        // changes.
        Assert.Equal((a.LeaseId, a.FenceToken, "B"), (b.LeaseId, b.FenceToken, b.Owner));
        // The lease now belongs to B, so A's release is refused.
        Assert.False(await first.ReleaseWriteLeaseAsync(a.LeaseId, "A"));
    }
}
