/*
 * Request op names for directory views, all under the "directories." prefix used by
 * DirectoryEventTypes.
 */
namespace Foundation.Shell.Contracts.V1.Directories;

public static class DirectoryOps
{
    public const string Open    = "directories.open";
    public const string Close   = "directories.close";
    public const string Refresh = "directories.refresh";
    public const string Create  = "directories.create";
}
