using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using Foundation.Shell.Contracts.V1.Common;
using Foundation.Shell.Contracts.V1.Directories;
using Foundation.Shell.Contracts.V1.Volumes;
using Foundation.Shell.Contracts.V1.Wire;
using Foundation.Shell.Transport;

namespace Foundation.Shell.Engine;

/// <summary>
/// Factory methods that build the request / subscription handlers wired by
/// the engine.
/// </summary>
public static class EngineHandlers
{
    public static RequestHandler Ping()
        => (_, _) => Task.FromResult(RequestResult.Ok(new PingResponse(DateTime.UtcNow)));

    /// <summary>
    /// Copies the current list into an array so the response does not hold on to the service's live
    /// sequence.
    /// </summary>
    public static RequestHandler ListVolumes(VolumeService volumes)
        => (_, _) => Task.FromResult(RequestResult.Ok(new ListVolumesResponse(volumes.List().ToArray())));

    public static RequestHandler GetVolume(VolumeService volumes)
        => (ctx, _) =>
        {
            GetVolumeRequest req;
            try
            {
                req = ctx.DeserializePayload<GetVolumeRequest>();
            }
            catch (TransportException ex)
            {
                return Task.FromResult(RequestResult.Fail(ex.Code, ex.Message));
            }

            if (req?.Id is null)
                return Task.FromResult(RequestResult.Fail("invalidArgument", "A volume id is required."));

            // Ids are compared by their string value; with duplicate ids the first listed volume
            // wins.
            var match = volumes.List().FirstOrDefault(v => v.Id.Value == req.Id.Value);
            if (match is null)
                return Task.FromResult(RequestResult.Fail("notFound", $"No volume with id '{req.Id.Value}'."));
            return Task.FromResult(RequestResult.Ok(new GetVolumeResponse(match)));
        };

    public static SubscriptionHandler OpenDirectory(DirectoryService dirs)
        => dirs.OpenHandler();

    /// <summary>
    /// Create-directory handler, provided by the directory service.
    /// </summary>
    public static RequestHandler CreateDirectory(DirectoryService dirs)
        => dirs.CreateHandler();

    // ── File primitives ─────────────────────────────────────────────────

    /// <summary>
    /// Open a local file for streaming reads. Each successful open holds a
    /// file handle the engine disposes when the client calls
    /// <see cref="CloseFile"/>.
    /// </summary>
    public static RequestHandler OpenFile(FileService files) => files.OpenHandler();

    /// <summary>
    /// Read a chunk from a previously-opened file. Up to 16 MiB per read;
    /// <c>HitEof</c> is set when the read reaches EOF.
    /// </summary>
    public static RequestHandler ReadFile(FileService files) => files.ReadHandler();

    /// <summary>
    /// Release an open file handle. Idempotent — closing an unknown handle
    /// still returns <c>ok</c>.
    /// </summary>
    public static RequestHandler CloseFile(FileService files) => files.CloseHandler();

    // ── Long-running operations ─────────────────────────────────────────

    /// <summary>Start a background file deletion.</summary>
    public static SubscriptionHandler StartDelete(OperationsService ops)
        => ops.StartDeleteHandler();

    /// <summary>Start a background copy.</summary>
    public static SubscriptionHandler StartCopy(OperationsService ops)
        => ops.StartCopyHandler();

    /// <summary>Start a background move.</summary>
    public static SubscriptionHandler StartMove(OperationsService ops)
        => ops.StartMoveHandler();

    /// <summary>Start a background rename.</summary>
    public static SubscriptionHandler StartRename(OperationsService ops)
        => ops.StartRenameHandler();

    // ── Mount-manager handlers ───────────────────────────────────────────

    /// <summary>
    /// <c>mount-manager.list-mounts</c> — return the manager's current inventory.
    /// </summary>
    public static RequestHandler ListMounts(MountManagerService mounts) => mounts.ListHandler();

    /// <summary>
    /// <c>mount-manager.get-mount</c> — return one mount's config + state by MountId.
    /// </summary>
    public static RequestHandler GetMount(MountManagerService mounts) => mounts.GetHandler();

    /// <summary>
    /// <c>mount-manager.add-mount</c> — mount a provider volume at a local path.
    /// </summary>
    public static RequestHandler AddMount(MountManagerService mounts) => mounts.AddHandler();

    /// <summary>
    /// <c>mount-manager.remove-mount</c> — unmount a mount.
    /// </summary>
    public static RequestHandler RemoveMount(MountManagerService mounts) => mounts.RemoveHandler();

    /// <summary>
    /// <c>mount-manager.rename-mount</c> — update the user-facing display
    /// name on a mount entry.
    /// </summary>
    public static RequestHandler RenameMount(MountManagerService mounts) => mounts.RenameHandler();

    /// <summary>
    /// <c>mount-manager.update-mount</c> — change settings on an existing
    /// mount entry.
    /// </summary>
    public static RequestHandler UpdateMount(MountManagerService mounts) => mounts.UpdateHandler();

    /// <summary>
    /// <c>mount-manager.get-audit</c> — snapshot a mount's recent audit context.
    /// </summary>
    public static RequestHandler GetMountAudit(MountManagerService mounts) => mounts.GetAuditHandler();

    /// <summary>
    /// <c>mount-manager.get-queue</c> — snapshot a mount's queues.
    /// </summary>
    public static RequestHandler GetMountQueue(MountManagerService mounts) => mounts.GetQueueHandler();

    /// <summary>
    /// <c>mount-manager.subscribe</c> (session-bound) — forward mount events
    /// to the client.
    /// </summary>
    public static SubscriptionHandler SubscribeMounts(MountManagerService mounts) => mounts.SubscribeHandler();

    // ── Event broadcasters ──────────────────────────────────────────────

    /// <summary>
    /// Subscribe a session to inventory changes. The handler returns the new
    /// subscription id immediately; events flow as separate
    /// <c>volumes.added</c> / <c>volumes.removed</c> /
    /// <c>volumes.changed</c> wire messages until the subscription closes.
    /// </summary>
    public static SubscriptionHandler SubscribeVolumes(VolumeService volumes)
        => (ctx, ct) =>
        {
            // Subscribe to the volume service's events while the subscription
            // is alive. The wire events flow as fire-and-forget event
            // messages, not via the subscription channel itself.
            Action<VolumeDescriptor> onAdded = v =>
                ctx.PushEventAsync("volumes.added", new VolumeAddedEvent(v));
            // Each delegate is held in a local so the same instance can be detached later; a fresh
            // lambda in the unsubscribe would never match.
            Action<VolumeId> onRemoved = id =>
                ctx.PushEventAsync("volumes.removed", new VolumeRemovedEvent(id));
            Action<VolumeDescriptor> onChanged = v =>
                ctx.PushEventAsync("volumes.changed", new VolumeChangedEvent(v));

            // Handlers attach before the response is returned, so an event raised right after
            // subscribing is already forwarded.
            volumes.Added += onAdded;
            volumes.Removed += onRemoved;
            volumes.Changed += onChanged;

            // When the subscription closes, the token fires; detach so a
            // stale event from a closed subscription can not land.
            ctx.ClosedToken.Register(() =>
            {
                // Without this detach the service would keep the closed context alive and keep
                // pushing to it for as long as the service lives.
                volumes.Added -= onAdded;
                volumes.Removed -= onRemoved;
                volumes.Changed -= onChanged;
            });

            // The reply carries only the subscription id; volume data arrives later as separate
            // events.
            return Task.FromResult(SubscriptionResult.Ok(new SubscribeVolumesResponse(ctx.SubscriptionId)));
        };
}
