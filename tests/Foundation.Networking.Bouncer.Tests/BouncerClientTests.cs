/*
 * Runs the lock server in-process on a loopback port with an API key and drives it through
 * BouncerClient. The tests cover exclusive and shared leases, refresh, release, expiry and fence
 * tokens, share-mode checks on opens, byte-range locks, key enforcement and the health endpoint.
 * IClassFixture gives every test in the class one server, so its state persists between tests.
 * Each test therefore works on its own resource name, such as doc.txt, expiring.txt, shared.txt or
 * open.txt.
 */
using System.Net;
using System.Net.Sockets;
using Foundation.Networking.Bouncer;
using Foundation.Networking.Bouncer.Models;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace Foundation.Networking.Bouncer.Tests;

/// <summary>Starts the Bouncer stand-in on a free loopback port with a known key.</summary>
public sealed class BouncerServerFixture : IAsyncLifetime
{
    public const string Key = "test-key";
    private WebApplication _app;
    public string BaseUrl { get; private set; }

    public async Task InitializeAsync()
    {
        // Binding port 0 lets the OS pick a free port, which is read and then released so the
        // server can bind it.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        BaseUrl = $"http://127.0.0.1:{port}/";
        // ServerApp.Build takes command-line style arguments; the key given here is the one every
        // client must send.
        _app = BouncerServer.ServerApp.Build(new[] { "--port", port.ToString(), "--key", Key });
        await _app.StartAsync();
    }

    public async Task DisposeAsync() => await _app.DisposeAsync();

    /// <summary>
    /// Builds a fresh client for any key, so tests can also send a wrong or missing one.
    /// </summary>
    public BouncerClient Client(string key = Key) =>
        new BouncerClient(new HttpClient(), new BouncerClientOptions { BaseUrl = BaseUrl, ApiKey = key });
}

public class BouncerClientTests : IClassFixture<BouncerServerFixture>
{
    /// <summary>
    /// Access and share flags for RegisterOpenAsync, which the server compares to decide open
    /// conflicts.
    /// </summary>
    private const uint GenericRead = 0x80000000, GenericWrite = 0x40000000, ShareRead = 1;
    private readonly BouncerServerFixture _server;
    private readonly BouncerClient _client;

    public BouncerClientTests(BouncerServerFixture server)
    {
        _server = server;
        _client = server.Client();
    }

    /// <summary>
    /// Leases default to exclusive scope, a 300 s timeout and mount "m".
    /// </summary>
    private static LeaseRequest Lease(string resource, string owner, string scope = "exclusive", int timeout = 300) =>
        new() { Resource = resource, Owner = owner, MountId = "m", Scope = scope, TimeoutSeconds = timeout };

    /// <summary>
    /// Every byte range is taken on the same resource, ranges.bin.
    /// </summary>
    private static ByteRangeRequest Range(string owner, long offset, long length, bool exclusive) =>
        new() { Resource = "ranges.bin", Owner = owner, MountId = "m", Offset = offset, Length = length, Exclusive = exclusive };

    [Fact]
    public async Task Lease_IsRefusedToSecondOwner_RefreshedReleased_ThenGrantedToOther()
    {
        var a = await _client.AcquireLeaseAsync(Lease("doc.txt", "A", timeout: 60));
        Assert.True(a.Granted);

        var b = await _client.AcquireLeaseAsync(Lease("doc.txt", "B"));
        // A holds an exclusive lease, so B is refused and ConflictingOwner names the holder.
        Assert.False(b.Granted);
        Assert.Equal("A", b.ConflictingOwner);

        var again = await _client.AcquireLeaseAsync(Lease("doc.txt", "A", timeout: 60));
        // Asking again as the same owner returns the existing lease instead of a second one.
        Assert.Equal(a.LeaseId, again.LeaseId);

        var refreshed = await _client.RefreshLeaseAsync(a.LeaseId, "A", 600);
        Assert.True(refreshed.Granted);
        // A refresh to 600 s moves expiry beyond the original 60 s plus a 500 s margin, so the new
        // window counts from the refresh.
        Assert.True(refreshed.ExpiresUtc > a.ExpiresUtc.AddSeconds(500));
        // Only the owner may refresh.
        Assert.False((await _client.RefreshLeaseAsync(a.LeaseId, "B", 600)).Granted);

        Assert.False(await _client.ReleaseLeaseAsync(a.LeaseId, "B"));
        Assert.True(await _client.ReleaseLeaseAsync(a.LeaseId, "A"));
        // A second release by A finds no lease and returns false.
        Assert.False(await _client.ReleaseLeaseAsync(a.LeaseId, "A"));

        var b2 = await _client.AcquireLeaseAsync(Lease("doc.txt", "B"));
        Assert.True(b2.Granted);
        // A lease granted after release gets a larger fence token than the previous holder's.
        Assert.True(b2.FenceToken > a.FenceToken);
    }

    [Fact]
    public async Task Lease_ExpiresWithoutRefresh_AndCannotBeRefreshedAfter()
    {
        var a = await _client.AcquireLeaseAsync(Lease("expiring.txt", "A", timeout: 1));
        Assert.True(a.Granted);
        // 1.3 s is past the 1 s timeout, with nothing refreshing the lease.
        await Task.Delay(1300);

        Assert.False((await _client.RefreshLeaseAsync(a.LeaseId, "A", 60)).Granted);
        Assert.True((await _client.AcquireLeaseAsync(Lease("expiring.txt", "B"))).Granted);
    }

    [Fact]
    public async Task SharedLeases_Coexist_ButRefuseExclusive()
    {
        Assert.True((await _client.AcquireLeaseAsync(Lease("shared.txt", "A", "shared"))).Granted);
        Assert.True((await _client.AcquireLeaseAsync(Lease("shared.txt", "B", "shared"))).Granted);
        // An exclusive request (the default scope) is refused while shared leases are held.
        Assert.False((await _client.AcquireLeaseAsync(Lease("shared.txt", "C"))).Granted);
    }

    [Fact]
    public async Task Opens_ConflictByShareMode_AndFreeOnRelease()
    {
        OpenRequest Open(string owner, uint access, uint share) =>
            new() { Resource = "open.txt", Owner = owner, MountId = owner, GrantedAccess = access, ShareAccess = share };

        var a = await _client.RegisterOpenAsync(Open("A", GenericRead, ShareRead));
        var b = await _client.RegisterOpenAsync(Open("B", GenericRead, ShareRead));
        Assert.True(a.Granted && b.Granted);
        // B's effective share access matches the ShareRead both readers asked for.
        Assert.Equal(ShareRead, b.EffectiveShareAccess);

        // A writer is refused by the readers' share mode; a reader that shares nothing is refused by their read access.
        var writer = await _client.RegisterOpenAsync(Open("C", GenericWrite, ShareRead));
        Assert.False(writer.Granted);
        // A refused open gets no OpenId to release.
        Assert.Null(writer.OpenId);
        Assert.Equal("A", writer.ConflictingOwner);
        // C asks only to read, but sharing nothing conflicts with the read access the open handles
        // already hold.
        Assert.False((await _client.RegisterOpenAsync(Open("C", GenericRead, 0))).Granted);

        // Once B closes (twice: a repeated close is harmless), A's handles are not checked against each other.
        await _client.ReleaseOpenAsync(b.OpenId);
        await _client.ReleaseOpenAsync(b.OpenId);
        // With only A's own handle left, A may open for write and share nothing.
        var sameOwner = await _client.RegisterOpenAsync(Open("A", GenericWrite, 0));
        Assert.True(sameOwner.Granted);
        Assert.Equal(0u, sameOwner.EffectiveShareAccess);

        await _client.ReleaseOpenAsync(a.OpenId);
        await _client.ReleaseOpenAsync(sameOwner.OpenId);
        // Once every open is released, an exclusive writer from another owner is granted.
        Assert.True((await _client.RegisterOpenAsync(Open("C", GenericWrite, 0))).Granted);
    }

    [Fact]
    public async Task ByteRanges_ConflictWhenOverlappingAndExclusive()
    {
        Assert.True(await _client.TryAcquireByteRangeAsync(Range("A", 0, 10, true)));
        // B's bytes 5..14 overlap A's exclusive 0..9.
        Assert.False(await _client.TryAcquireByteRangeAsync(Range("B", 5, 10, false)));
        // Byte 9 lies inside A's own exclusive range, and even the same owner is refused.
        Assert.False(await _client.TryAcquireByteRangeAsync(Range("A", 9, 1, true)));
        // Ranges are half-open: A ends before offset 10, so B's 10..19 does not overlap.
        Assert.True(await _client.TryAcquireByteRangeAsync(Range("B", 10, 10, false)));   // touching, not overlapping
        Assert.True(await _client.TryAcquireByteRangeAsync(Range("C", 15, 10, false)));   // shared over shared
        // C's exclusive byte 12 overlaps B's shared 10..19.
        Assert.False(await _client.TryAcquireByteRangeAsync(Range("C", 12, 1, true)));

        var held = await _client.ListByteRangesAsync("ranges.bin");
        // Three ranges are held, one for each owner.
        Assert.Equal(new[] { "A", "B", "C" }, held.Select(r => r.Owner).OrderBy(o => o));
        Assert.Contains(held, r => r.Owner == "A" && r.Offset == 0 && r.Length == 10 && r.Exclusive);

        // Release needs the owner's exact range.
        await _client.ReleaseByteRangeAsync(Range("B", 0, 10, true));
        await _client.ReleaseByteRangeAsync(Range("A", 0, 5, true));
        // Neither release above matched A's owner, offset and length exactly, so A's 0..9 is still
        // held.
        Assert.False(await _client.TryAcquireByteRangeAsync(Range("B", 0, 10, true)));
        await _client.ReleaseByteRangeAsync(Range("A", 0, 10, true));
        Assert.True(await _client.TryAcquireByteRangeAsync(Range("B", 0, 10, true)));
    }

    [Fact]
    public async Task WrongOrMissingKey_IsRefused()
    {
        foreach (var client in new[] { _server.Client("wrong"), _server.Client(null) })
        {
            var ex = await Assert.ThrowsAsync<HttpRequestException>(() => client.GetHealthAsync());
            // The HTTP status is carried on the exception.
            Assert.Equal(HttpStatusCode.Unauthorized, ex.StatusCode);
            await Assert.ThrowsAsync<HttpRequestException>(() => client.AcquireLeaseAsync(Lease("key.txt", "A")));
            await Assert.ThrowsAsync<HttpRequestException>(() => client.TryAcquireByteRangeAsync(Range("Z", 100, 1, true)));
        }
        // The refused calls left no lease behind, so key.txt is free for the correct key.
        Assert.True((await _client.AcquireLeaseAsync(Lease("key.txt", "A"))).Granted);
    }

    [Fact]
    public async Task Health_AnswersWithCounts()
    {
        Assert.True((await _client.AcquireLeaseAsync(Lease("health.txt", "A"))).Granted);
        var health = await _client.GetHealthAsync();
        Assert.False(string.IsNullOrEmpty(health.Version));
        Assert.InRange(health.ServerUtc, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow.AddMinutes(1));
        Assert.True(health.ActiveLeases >= 1);
    }
}
