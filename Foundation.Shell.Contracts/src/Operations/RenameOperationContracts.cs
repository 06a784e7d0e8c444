/*
 * Positional request and response records for starting a rename, then cancelling, querying,
 * listing or subscribing to operations; the handle from StartRenameResponse is what the later
 * requests pass back.
 */
using System;

namespace Foundation.Shell.Contracts.V1.Operations;

public record StartRenameRequest(string Path, string NewName);

public record StartRenameResponse(OperationHandle Handle, string SubscriptionId);

public record CancelOperationRequest(OperationHandle Handle);

public record CancelOperationResponse();

public record ListOperationsRequest();

public record ListOperationsResponse(OperationSummary[] Operations);

public record GetOperationRequest(OperationHandle Handle);

public record GetOperationResponse(OperationSummary Operation);

public record SubscribeOperationRequest(OperationHandle Handle);

public record SubscribeOperationResponse(string SubscriptionId);

/// <summary>
/// Snapshot of one operation's progress as done/total pairs for bytes and for items, plus the path
/// currently being worked on.
/// </summary>
public record OperationSummary(
    OperationHandle Handle,
    OperationKind Kind,
    DateTime StartedUtc,
    long BytesDone,
    long BytesTotal,
    int ItemsDone,
    int ItemsTotal,
    string CurrentItemPath);
