/*
 * Severity strings for mount audit entries, from info to error.
 */
namespace Foundation.Shell.Contracts.V1.Mounts;

public static class MountAuditLevels
{
    public const string Info    = "info";
    public const string Warning = "warning";
    public const string Error   = "error";
}
