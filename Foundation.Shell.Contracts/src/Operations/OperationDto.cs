/*
 * Records that report a long-running operation by its handle: progress counts in bytes and items,
 * and a completion summary with per-item failures.
 */
namespace Foundation.Shell.Contracts.V1.Operations;

public record OperationProgressEvent(
    OperationHandle Handle,
    long BytesDone,
    long BytesTotal,
    int ItemsDone,
    int ItemsTotal,
    string CurrentItemPath,
    double? EstimatedSecondsRemaining);

/// <summary>
/// Describes one failed item by its path, with an error code and a readable message.
/// </summary>
public record OperationFailure(
    string ItemPath,
    string ErrorCode,
    string Message);

public record OperationCompletedEvent(
    OperationHandle Handle,
    OperationOutcome Outcome,
    int ItemsSucceeded,
    int ItemsFailed,
    int ItemsSkipped,
    OperationFailure[] Failures);
