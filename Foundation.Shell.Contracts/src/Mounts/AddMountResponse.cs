/*
 * Reply to an add-mount request, carrying the new mount's identifier as "id".
 */
using System.Text.Json.Serialization;

namespace Foundation.Shell.Contracts.V1.Mounts;

public record AddMountResponse([property: JsonPropertyName("id")] MountId Id);
