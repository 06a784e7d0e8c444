/*
 * Exercises the mounts.* requests against the running engine, with S3 and WebDAV servers on
 * loopback addresses that environment variables can override. The first test follows one mount
 * subscription through add, list, get, rename, update, audit, queue and remove. It then restarts
 * the engine to check that the remaining mount is restored from the persisted store without its
 * vaulted secret. The second test forces a full garbage collection inside the engine and checks
 * that requests are still served. Both tests remove every mount they add, because the collection
 * shares one engine and the first test counts mounts.
 */
using Foundation.Shell.Contracts.V1.Mounts;
using Foundation.Shell.Contracts.V1.Wire;
using Foundation.Shell.Transport;
using Xunit;

namespace Foundation.Shell.Engine.Tests;

/// <summary>mounts.* against the loopback s3rver and webdav-server; with no Dokan host here a mount's state carries its error.</summary>
[Collection("engine")]
public sealed class MountTests(EngineFixture fx)
{
    private static readonly string S3 = Environment.GetEnvironmentVariable("TEST_S3_ENDPOINT") ?? "http://127.0.0.1:4568";
    private static readonly string Dav = Environment.GetEnvironmentVariable("TEST_WEBDAV_URL") ?? "http://127.0.0.1:1900/";

    [Fact]
    public async Task Mounts_are_added_listed_renamed_updated_removed_and_restored_at_the_next_start()
    {
        var mnt = Path.Combine(fx.Root, "mnt");
        await using (var c = await fx.Engine.ConnectAsync())
        {
            // A WebDAV request whose mount path is empty is refused with "invalidArgument" before
            // anything is stored.
            Assert.Equal("invalidArgument", await Wire.Code(() => c.Ask<AddMountRequest, AddMountResponse>("mounts.add",
                new AddWebDavMountRequest("x", "", 0, false, Dav, "", null!))));
            // The subscription opens before the adds so that their "mounts.added" events are not
            // missed.
            var events = (await c.Sub<SubscribeMountsRequest, SubscribeMountsResponse>("mounts.subscribe", new SubscribeMountsRequest())).Subscription;

            var s3 = (await c.Ask<AddMountRequest, AddMountResponse>("mounts.add", new AddS3MountRequest(
                "Bucket", Path.Combine(mnt, "s3"), 0, false, "other", S3, "us-east-1", "engine-tests", "", "S3RVER", "S3RVER"))).Id;
            var added = await events.NextAsync<MountAddedEvent>("mounts.added");
            // The added event carries the new id. With no Dokan host, the mount starts inactive
            // and its LastError names Dokan.
            Assert.True(added.Config.Id == s3 && !added.InitialState.IsActive);
            Assert.Contains("Dokan", added.InitialState.LastError);

            var dav = (await c.Ask<AddMountRequest, AddMountResponse>("mounts.add", new AddWebDavMountRequest(
                "Files", Path.Combine(mnt, "dav"), 0, false, Dav, "", new WebDavBasicCredentials("tester", "secret")))).Id;
            // Other events may come first, so the wait matches the added event carrying the WebDAV
            // mount's id.
            await events.NextAsync<MountAddedEvent>("mounts.added", e => e.Config.Id == dav);

            // This count of 2 depends on the shared engine holding no mounts from other tests.
            Assert.Equal(2, (await c.Ask<ListMountsRequest, ListMountsResponse>("mounts.list", new ListMountsRequest())).Mounts.Length);
            var got = await c.Ask<GetMountRequest, GetMountResponse>("mounts.get", new GetMountRequest(dav));
            var davConfig = Assert.IsType<WebDavMountConfig>(got.Config);
            // The WebDAV credentials are vaulted under the mount's own id, which becomes its
            // CredentialId.
            Assert.Equal((Dav, dav.Value), (davConfig.BaseUrl, davConfig.CredentialId));
            Assert.NotNull(got.State.LastError);
            // Secrets go to the vault, not the store.
            var store = File.ReadAllText(Path.Combine(fx.Root, "data", "Foundation.Shell", "Mounts.db"));
            // The plain bucket name is expected in the mount store, while the WebDAV password must
            // not appear there.
            Assert.Contains("engine-tests", store);
            Assert.DoesNotContain("secret", store);

            await c.Ask<RenameMountRequest, RenameMountResponse>("mounts.rename", new RenameMountRequest(s3, "Renamed"));
            Assert.Equal("Renamed", (await events.NextAsync<MountRenamedEvent>("mounts.renamed")).NewFriendlyName);
            // The update passes no credentials and changes the name, the read-only flag and the
            // base path. The get that follows reads all three back.
            await c.Ask<UpdateMountRequest, UpdateMountResponse>("mounts.update", new UpdateWebDavMountRequest(
                dav, "Files 2", Path.Combine(mnt, "dav"), 0, true, Dav, "sub", null!));
            got = await c.Ask<GetMountRequest, GetMountResponse>("mounts.get", new GetMountRequest(dav));
            Assert.Equal(("Files 2", true, "sub"), (got.Config.FriendlyName, got.Config.ReadOnly, ((WebDavMountConfig)got.Config).BasePath));

            var audit = await c.Ask<GetMountAuditRequest, GetMountAuditResponse>("mounts.getAudit", new GetMountAuditRequest(s3));
            // The failed start is written to the mount's audit log as an error entry, and the
            // mount's queue stays empty.
            Assert.Contains(audit.Entries, e => e.Level == "error" && e.Message.StartsWith("Mount failed to come up"));
            Assert.Empty((await c.Ask<GetMountQueueRequest, GetMountQueueResponse>("mounts.getQueue", new GetMountQueueRequest(s3))).Entries);

            await c.Ask<RemoveMountRequest, RemoveMountResponse>("mounts.remove", new RemoveMountRequest(s3, false));
            // After removal, the removed event carries the S3 id and a get for that id fails with
            // "notFound".
            Assert.Equal(s3, (await events.NextAsync<MountRemovedEvent>("mounts.removed")).Id);
            Assert.Equal("notFound", await Wire.Code(() => c.Ask<GetMountRequest, GetMountResponse>("mounts.get", new GetMountRequest(s3))));
        }

        // Restored at the next start; off Windows the vault is in memory, so its secret is not.
        await fx.RestartAsync();
        await using (var c = await fx.Engine.ConnectAsync())
        {
            // Only the WebDAV mount was left, so it is the one restored, under its updated name.
            var restored = Assert.Single((await c.Ask<ListMountsRequest, ListMountsResponse>("mounts.list", new ListMountsRequest())).Mounts);
            Assert.Equal("Files 2", restored.FriendlyName);
            MountAuditEntry[] entries = [];
            // The restored mount comes up in the background. The loop polls the audit up to 50
            // times, 100 ms apart (about 5 seconds), until the start failure appears.
            for (int i = 0; i < 50 && !entries.Any(e => e.Message.StartsWith("Mount failed to come up")); i++, await Task.Delay(100))
                entries = (await c.Ask<GetMountAuditRequest, GetMountAuditResponse>("mounts.getAudit", new GetMountAuditRequest(restored.Id))).Entries;
            // The first audit entries must come in this order: loaded from the store, then no
            // vault entry found.
            Assert.StartsWith("Mount loaded from persisted catalog", entries[0].Message);
            Assert.StartsWith("No vault entry found", entries[1].Message);
            await c.Ask<RemoveMountRequest, RemoveMountResponse>("mounts.remove", new RemoveMountRequest(restored.Id, false));
        }
    }

    [Fact]
    public async Task Mounts_whose_driver_cannot_load_carry_its_error_and_the_engine_serves_on_after_a_full_GC()
    {
        var mnt = Path.Combine(fx.Root, "gc");
        await using var c = await fx.Engine.ConnectAsync();
        var ids = new[]
        {
            (await c.Ask<AddMountRequest, AddMountResponse>("mounts.add", new AddS3MountRequest(
                "Bucket", Path.Combine(mnt, "s3"), 0, false, "other", S3, "us-east-1", "engine-tests", "", "S3RVER", "S3RVER"))).Id,
            (await c.Ask<AddMountRequest, AddMountResponse>("mounts.add", new AddWebDavMountRequest(
                "Files", Path.Combine(mnt, "dav"), 0, false, Dav, "", new WebDavBasicCredentials("tester", "secret")))).Id,
        };
        // CollectGarbageAsync signals the engine and waits for its "GC done" line. The ping
        // afterwards shows the pipe server survived the collection.
        await fx.Engine.CollectGarbageAsync();
        await c.Ask<PingRequest, PingResponse>("wire.ping", new PingRequest());
        foreach (var id in ids)
        {
            // Each mount's error names the driver library that could not load; both are removed so
            // the shared engine is left empty.
            Assert.Contains("dokan2", (await c.Ask<GetMountRequest, GetMountResponse>("mounts.get", new GetMountRequest(id))).State.LastError);
            await c.Ask<RemoveMountRequest, RemoveMountResponse>("mounts.remove", new RemoveMountRequest(id, false));
        }
    }
}
