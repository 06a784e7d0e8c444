namespace Foundation.Shell.Contracts.V1.Operations;

/// <summary>
/// Kinds of file operation, with explicit integer values for each.
/// </summary>
public enum OperationKind
{
    Copy   = 0,
    Move   = 1,
    Delete = 2,
    Rename = 3,
}
