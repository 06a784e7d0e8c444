namespace Foundation.Shell.Contracts.V1.Operations;

/// <summary>
/// Final result of an operation; Success is zero, so it is the default.
/// </summary>
public enum OperationOutcome
{
    Success        = 0,
    PartialSuccess = 1,
    Cancelled      = 2,
    Failed         = 3,
}
