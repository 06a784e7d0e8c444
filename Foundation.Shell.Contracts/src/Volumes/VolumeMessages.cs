/*
 * Immutable records for volume added, removed and changed notifications, plus a request and
 * response for listing volumes.
 */
using Foundation.Shell.Contracts.V1.Common;

namespace Foundation.Shell.Contracts.V1.Volumes;

public record VolumeAddedEvent(VolumeDescriptor Volume);

/// <summary>
/// Removal carries only the identifier, not a full descriptor.
/// </summary>
public record VolumeRemovedEvent(VolumeId Id);

public record VolumeChangedEvent(VolumeDescriptor Volume);

public record ListVolumesRequest;

public record ListVolumesResponse(VolumeDescriptor[] Volumes);
