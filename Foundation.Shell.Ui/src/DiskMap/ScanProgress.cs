/*
 * Immutable snapshot of disk-scan counters plus the path being scanned.
 */
namespace Foundation.Shell.Ui.DiskMap
{
    public sealed record ScanProgress(long BytesScanned, int FilesScanned, int FoldersScanned, string CurrentPath);
}
