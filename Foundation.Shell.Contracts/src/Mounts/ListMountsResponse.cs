/*
 * Returns mount configurations and mount states as two separate JSON arrays, "mounts" and
 * "states".
 */
using System.Text.Json.Serialization;

namespace Foundation.Shell.Contracts.V1.Mounts;

public record ListMountsResponse(
    [property: JsonPropertyName("mounts")] MountConfig[] Mounts,
    [property: JsonPropertyName("states")] MountState[] States);
