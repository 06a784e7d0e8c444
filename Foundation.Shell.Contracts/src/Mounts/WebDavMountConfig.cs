namespace Foundation.Shell.Contracts.V1.Mounts;

/// <summary>
/// WebDAV backend mount configuration.
/// </summary>
/// <param name="BaseUrl">Remote WebDAV server root URI (e.g. <c>https://cloud.example.com/remote.php/webdav/</c>).</param>
/// <param name="BasePath">Optional logical directory segment appended to the base URI as the mount plane root.</param>
public record WebDavMountConfig(
    MountId   Id,
    string    FriendlyName,
    string    MountPoint,
    long      CacheBudgetBytes,
    bool      ReadOnly,
    string?   CredentialId,
    string    BaseUrl,
    string?   BasePath
) : MountConfig(Id, FriendlyName, MountPoint, CacheBudgetBytes, ReadOnly, CredentialId);
