namespace Foundation.Shell.Contracts.V1.Mounts;

/// <summary>
/// Auth method strings for WebDAV mounts: basic or bearer.
/// </summary>
public static class WebDavAuthMethods
{
    public const string Basic  = "basic";
    public const string Bearer = "bearer";
}
