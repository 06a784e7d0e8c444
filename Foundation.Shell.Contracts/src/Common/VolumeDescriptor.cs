using System.Text.Json.Serialization;

namespace Foundation.Shell.Contracts.V1.Common;

/// <summary>Opaque volume identifier.</summary>
public record VolumeId(string Value);

/// <summary>Describes a volume as the Shell enumerates it.</summary>
public record VolumeDescriptor(
    VolumeId Id,
    VolumeKind Kind,
    string DisplayName,
    string PathPrefix,
    PlatformMount Mount,
    long? TotalBytes,
    long? FreeBytes,
    bool IsReadOnly,
    string? FoundationMountId);

/// <summary>Platform-native mount identity.</summary>
[JsonPolymorphic(TypeDiscriminatorPropertyName = "platform")]
[JsonDerivedType(typeof(WindowsDriveLetter), "windows.driveLetter")]
[JsonDerivedType(typeof(WindowsUnc), "windows.unc")]
[JsonDerivedType(typeof(UnixMount), "unix.mount")]
public abstract record PlatformMount;
