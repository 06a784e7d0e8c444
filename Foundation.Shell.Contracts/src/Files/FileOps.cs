/*
 * Request op names for file access, all under the "files." prefix.
 */
namespace Foundation.Shell.Contracts.V1.Files;

public static class FileOps
{
    public const string Open  = "files.open";
    public const string Read  = "files.read";
    public const string Close = "files.close";
}
