using Foundation.Shell.Contracts.V1.Common;

namespace Foundation.Shell.Contracts.V1.Directories;

/// <summary>A page of directory entries from a snapshot.</summary>
/// <param name="PageIndex">Zero-based index of this page.</param>
/// <param name="Entries">File entries in this page.</param>
/// <param name="HasMore">Whether more pages are available.</param>
/// <param name="TotalKnown">Total number of entries if known; null if unknown.</param>
public record SnapshotPage(
    int PageIndex,
    FileEntry[] Entries,
    bool HasMore,
    int? TotalKnown);
