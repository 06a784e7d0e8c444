namespace Foundation.Shell.Contracts.V1.Common;

/// <summary>One entry in a directory listing.</summary>
public record FileEntry(
    string Path,
    string Name,
    bool IsDirectory,
    long SizeBytes,
    DateTime CreatedUtc,
    DateTime ModifiedUtc,
    DateTime AccessedUtc,
    FileAttributes Attributes,
    VolumeId Volume,
    CloudFileState CloudState);

/// <summary>Per-entry cloud file state.</summary>
public record CloudFileState(
    bool IsCached,
    bool IsDirty,
    bool IsUploading,
    string Tier,
    string LastError);
