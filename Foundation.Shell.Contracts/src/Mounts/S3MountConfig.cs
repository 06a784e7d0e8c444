namespace Foundation.Shell.Contracts.V1.Mounts;

/// <summary>
/// S3-compatible backend mount configuration. Supports AWS S3, Backblaze B2, and Wasabi.
/// </summary>
/// <param name="Provider">S3-compatible provider identifier (e.g. "aws", "b2", "wasabi").</param>
/// <param name="Endpoint">Logical connectivity URI (e.g. <c>https://s3.us-east-1.amazonaws.com</c>).</param>
/// <param name="Region">Logical cross-provider identifier (e.g. "us-east-1").</param>
/// <param name="Bucket">Standard S3 bucket identifier.</param>
/// <param name="RootPrefix">Optional logical key path within the bucket used as the mount root.</param>
public record S3MountConfig(
    MountId   Id,
    string    FriendlyName,
    string    MountPoint,
    long      CacheBudgetBytes,
    bool      ReadOnly,
    string?   CredentialId,
    string    Provider,
    string    Endpoint,
    string    Region,
    string    Bucket,
    string?   RootPrefix
) : MountConfig(Id, FriendlyName, MountPoint, CacheBudgetBytes, ReadOnly, CredentialId);
