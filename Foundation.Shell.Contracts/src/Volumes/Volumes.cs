using Foundation.Shell.Contracts.V1.Common;

namespace Foundation.Shell.Contracts.V1.Volumes;

/// <summary>
/// Request to get information about a specific volume.
/// </summary>
public record GetVolumeRequest(VolumeId Id);

/// <summary>
/// Response containing information about a volume.
/// </summary>
public record GetVolumeResponse(VolumeDescriptor Volume);

/// <summary>
/// Request to subscribe to volume change events.
/// </summary>
public record SubscribeVolumesRequest();

/// <summary>
/// Response from subscribing to volume events.
/// </summary>
public record SubscribeVolumesResponse(string SubscriptionId);
