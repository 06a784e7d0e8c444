/*
 * Requests a single mount, identified by the MountId sent as "id".
 */
using System.Text.Json.Serialization;

namespace Foundation.Shell.Contracts.V1.Mounts;

public record GetMountRequest([property: JsonPropertyName("id")] MountId Id);
