/*
 * Tests two engine rules in process, without the pipe. The directory view registry shares one view
 * per folder and keeps released views idle up to a capacity. The mount manager stores credentials
 * in a vault keyed by mount id. The first test tracks live and idle counts as subscribers attach
 * and leave views. The second adds and removes mounts against an in-memory vault and checks which
 * mount covers a given path.
 */
using System.Text.Json;
using Foundation.Shell.Contracts.V1.Directories;
using Foundation.Shell.Contracts.V1.Mounts;
using Foundation.Shell.Engine.Internal;
using Foundation.Shell.Transport;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Foundation.Shell.Engine.Tests;

/// <summary>Rules behind directories.open (view cache) and mounts.add/remove (vault), in process.</summary>
public sealed class RuleTests : IDisposable
{
    /// <summary>
    /// Each test instance gets its own temp folder, and Dispose deletes it recursively.
    /// </summary>
    private readonly string _root = Directory.CreateTempSubdirectory("fse-rules-").FullName;

    public void Dispose() => Directory.Delete(_root, true);

    /// <summary>
    /// Each subscriber gets a fresh random handle, so two subscribers on one view are always
    /// distinct.
    /// </summary>
    private static DirectoryViewSubscriber Sub() => new(new DirectoryViewHandle(Guid.NewGuid().ToString("N")), null!);

    /// <summary>
    /// The subscriber is detached before the view is released back to the registry; this is the
    /// order a leaving client follows.
    /// </summary>
    private static void Leave(DirectoryViewRegistry reg, DirectoryView view, DirectoryViewSubscriber s) { view.Detach(s); reg.Release(view); }

    [Fact]
    public void Views_are_shared_kept_idle_up_to_capacity_and_dropped_when_invalidated()
    {
        var dirs = Enumerable.Range(0, 3).Select(i => Directory.CreateDirectory(Path.Combine(_root, "d" + i)).FullName).ToArray();
        // The last argument caps idle views at 2, which the eviction below relies on.
        using var reg = new DirectoryViewRegistry(null, NullLogger.Instance, 2);
        var (s1, s2) = (Sub(), Sub());
        var (view, fresh) = reg.AcquireAndAttach(dirs[0], s1);
        // A trailing slash still maps to the same view: the second subscriber joins it and IsFresh
        // is false.
        var shared = reg.AcquireAndAttach(dirs[0] + "/", s2);
        Assert.True(fresh && !shared.IsFresh && view == shared.View);
        Leave(reg, view, s1);
        // The view stays live while any subscriber remains and only turns idle when the last one
        // leaves.
        Assert.Equal((1, 0), (reg.LiveCount, reg.IdleCount));
        Leave(reg, view, s2);
        Assert.Equal((0, 1), (reg.LiveCount, reg.IdleCount));

        // Released views reopen warm; past capacity the oldest released goes.
        var s3 = Sub();
        Assert.Same(view, reg.AcquireAndAttach(dirs[0], s3).View);
        Leave(reg, view, s3);
        // Releasing views for d1 and d2 adds two more idle entries. The capacity is 2, so the
        // oldest, the d0 view, is disposed.
        foreach (var d in dirs.Skip(1)) { var s = Sub(); Leave(reg, reg.AcquireAndAttach(d, s).View, s); }
        Assert.True(reg.IdleCount == 2 && view.IsDisposed);

        var again = reg.AcquireAndAttach(dirs[2], Sub());
        // d2 is idle, so it is reacquired warm. After Invalidate disposes it, the next acquire for
        // the same folder builds a fresh view.
        reg.Invalidate(again.View); // a failed view is not reused
        Assert.True(!again.IsFresh && again.View.IsDisposed && reg.AcquireAndAttach(dirs[2], Sub()).IsFresh);
    }

    [Fact]
    public async Task Secrets_are_vaulted_under_the_mount_id_and_leave_with_the_mount()
    {
        var vault = new InMemoryCredentialVault();
        await using var mounts = new MountManagerService(_root, null, vault, new NoOpMountInstanceFactory());
        await mounts.InitializeAsync();
        var id = await mounts.AddAsync(new AddS3MountRequest("b", "/mnt/b", 0, false, "other", "http://127.0.0.1:1", "r", "b", "", "AK", "SK"));
        // The vault entry under the mount id is a JSON CredentialBlob holding the kind and both
        // keys.
        var blob = JsonSerializer.Deserialize<CredentialBlob>(vault.Retrieve(id.Value)!, WireJson.Default)!;
        Assert.Equal(("s3", "AK", "SK"), (blob.Kind, blob.AccessKey, blob.SecretKey));
        Assert.Equal(id, mounts.FindActiveMountForPath("/mnt/b/x.txt")!.Id);

        // No credentials: no vault entry and no CredentialId.
        var bare = await mounts.AddAsync(new AddWebDavMountRequest("d", "/mnt/b/d", 0, false, "http://127.0.0.1:1/", "", null!));
        Assert.Null((await mounts.GetAsync(bare)).Config!.CredentialId);
        // Both mounts cover "/mnt/b/d/y", and the deeper "/mnt/b/d" mount is the one chosen.
        Assert.Equal(bare, mounts.FindActiveMountForPath("/mnt/b/d/y")!.Id); // innermost mount wins

        Assert.True(await mounts.RemoveAsync(id, false));
        Assert.Null(vault.Retrieve(id.Value));
        // Removing a mount also deletes its vault entry. A second remove of the same id returns
        // false instead of throwing.
        Assert.False(await mounts.RemoveAsync(id, false));
    }
}
