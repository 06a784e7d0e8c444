/*
 * Empty update and removal responses, and a removal request that can also purge the mount's cache.
 */
namespace Foundation.Shell.Contracts.V1.Mounts;

public record UpdateMountResponse;

public record RemoveMountRequest(
    MountId Id,
    bool PurgeCache
);

public record RemoveMountResponse;
