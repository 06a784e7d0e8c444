namespace Foundation.Shell.Contracts.V1.Mounts;

/// <summary>
/// Provider identifiers for S3 mounts, all lowercase and hyphenated. OtherS3Compatible is the only
/// value that names no specific provider.
/// </summary>
public static class S3Providers
{
    public const string AwsS3            = "aws-s3";
    public const string CloudflareR2     = "cloudflare-r2";
    public const string BackblazeB2      = "backblaze-b2";
    public const string Wasabi           = "wasabi";
    public const string IDriveE2         = "idrive-e2";
    public const string MinIo            = "minio";
    public const string OtherS3Compatible = "other-s3-compatible";
}
