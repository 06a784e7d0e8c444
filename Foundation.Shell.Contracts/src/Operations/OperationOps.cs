namespace Foundation.Shell.Contracts.V1.Operations;

/// <summary>
/// Request op names for operations, all under the "operations." prefix. There is one start op for
/// each OperationKind member, plus cancel, list, get and subscribe.
/// </summary>
public static class OperationOps
{
    public const string StartCopy   = "operations.startCopy";
    public const string StartMove   = "operations.startMove";
    public const string StartDelete = "operations.startDelete";
    public const string StartRename = "operations.startRename";
    public const string Cancel      = "operations.cancel";
    public const string List        = "operations.list";
    public const string Get         = "operations.get";
    public const string Subscribe   = "operations.subscribe";
}
