namespace Foundation.Shell.Contracts.V1.Operations;

/// <summary>
/// Choices for a name clash; Fail is zero, so it is the default.
/// </summary>
public enum ConflictPolicy
{
    Fail        = 0,
    Skip        = 1,
    Overwrite   = 2,
    SkipIfOlder = 3,
    AutoRename  = 4,
}
