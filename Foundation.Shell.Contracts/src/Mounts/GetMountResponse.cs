/*
 * Returns one mount's configuration under "config" and its state under "state".
 */
using System.Text.Json.Serialization;

namespace Foundation.Shell.Contracts.V1.Mounts;

public record GetMountResponse(
    [property: JsonPropertyName("config")] MountConfig Config,
    [property: JsonPropertyName("state")] MountState State);
