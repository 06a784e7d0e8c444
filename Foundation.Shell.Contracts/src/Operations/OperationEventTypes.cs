namespace Foundation.Shell.Contracts.V1.Operations;

/// <summary>
/// Event type names for operation progress and completion.
/// </summary>
public static class OperationEventTypes
{
    public const string Progress  = "operations.progress";
    public const string Completed = "operations.completed";
}
