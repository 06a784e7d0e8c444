/*
 * Mount kind strings, one for S3 and one for WebDAV.
 */
namespace Foundation.Shell.Contracts.V1.Mounts;

public static class MountKinds
{
    public const string S3     = "s3";
    public const string WebDav = "webdav";
}
