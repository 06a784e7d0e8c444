/*
 * Defines the string values a client compares an error code against, so it does not need the full
 * contract types. They are `const`, so their values are compiled into callers, and changing a
 * value breaks clients that are not rebuilt.
 */
namespace Foundation.Shell.Contracts.V1.Common;

/// <summary>
/// String-typed error code constants for use in switch patterns on
/// ErrorPayload.Code in client SDKs without importing the full contract type surface.
/// </summary>
public static class ErrorCodes
{
    /// <summary>
    /// Each value is the member name with its first letter lowercased, for example IoError becomes
    /// ioError; keep this pattern for new codes.
    /// </summary>
    public const string NotFound = "notFound";
    public const string AccessDenied = "accessDenied";
    public const string AlreadyExists = "alreadyExists";
    public const string InvalidArgument = "invalidArgument";
    public const string InvalidPath = "invalidPath";
    public const string Conflict = "conflict";
    public const string Cancelled = "cancelled";
    public const string Timeout = "timeout";
    public const string Unsupported = "unsupported";
    public const string IoError = "ioError";
    public const string DiskFull = "diskFull";
    public const string Unauthorized = "unauthorized";
    public const string Forbidden = "forbidden";
    public const string IncompatibleApi = "incompatibleApi";
    public const string CloudThrottled = "cloudThrottled";
    public const string CloudAuthError = "cloudAuthError";
    public const string TierMismatch = "tierMismatch";
    public const string NetworkError = "networkError";
    public const string Internal = "internal";
    public const string NotImplemented = "notImplemented";
    public const string ServerShuttingDown = "serverShuttingDown";
}
