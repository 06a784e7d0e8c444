/*
 * Declares mount message records, where the rename response and the subscribe request carry no
 * fields.
 */
using Foundation.Shell.Contracts.V1.Common;

namespace Foundation.Shell.Contracts.V1.Mounts;

public record RenameMountRequest(MountId Id, string NewFriendlyName);
public record RenameMountResponse;
public record SubscribeMountsRequest;
public record SubscribeMountsResponse(string SubscriptionId);
