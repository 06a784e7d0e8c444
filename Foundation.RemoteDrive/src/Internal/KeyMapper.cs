namespace Foundation.RemoteDrive.Internal;

/// <summary>
/// Maps Windows-style paths to S3 object keys and back.
///
/// Convention: backslashes ⇄ forward slashes; the drive's root maps to
/// the root prefix in the S3 namespace; trailing slashes indicate
/// directories. Centralized here so every callback uses the
/// same mapping logic.
/// </summary>
public sealed class KeyMapper
{
    private readonly string _rootPrefix;

    /// <summary>
    /// <paramref name="rootPrefix"/> is the base key prefix in S3 that the
    /// drive's root maps to (e.g. <c>"docs/share/"</c> makes a
    /// drive at <c>S:\</c> expose S3 keys under <c>docs/share/</c>).
    /// Empty string means "drive's root maps to S3 bucket root."
    /// </summary>
    public KeyMapper(string rootPrefix)
    {
        // Null or empty means the bucket root, with no prefix.
        if (string.IsNullOrEmpty(rootPrefix))
        {
            _rootPrefix = string.Empty;
            return;
        }

        // For example, "\\docs\\share\\" becomes "docs/share/". A prefix made only of slashes
        // falls back to the root.
        var normalized = rootPrefix.Replace('\\', '/').Trim('/');
        _rootPrefix = string.IsNullOrEmpty(normalized) ? string.Empty : normalized + "/";
    }

    /// <summary>
    /// Convert a Windows path (e.g. <c>"\\reports\\2026\\q1.pdf"</c>) to an
    /// S3 key (e.g. <c>"docs/share/reports/2026/q1.pdf"</c>). The leading
    /// backslash is the drive root.
    /// </summary>
    public string ToRemoteKey(string winPath)
    {
        if (string.IsNullOrEmpty(winPath) || winPath == "\\")
            return _rootPrefix.TrimEnd('/'); // root directory

        // A trailing backslash stays as "/", so a directory path keeps its trailing slash in the
        // key.
        var trimmed = winPath.Replace('\\', '/').TrimStart('/');
        return _rootPrefix + trimmed;
    }

    /// <summary>
    /// Convert an S3 key back to a Windows path. Inverse of
    /// <see cref="ToRemoteKey"/>.
    /// </summary>
    public string ToWindowsPath(string remoteKey)
    {
        if (string.IsNullOrEmpty(remoteKey))
            return "\\";

        var stripped = remoteKey;
        if (_rootPrefix.Length > 0)
        {
            // Matching is ordinal, so it is case-sensitive. A key outside the prefix is turned
            // into a path as it is, with its full text.
            if (stripped.StartsWith(_rootPrefix, StringComparison.Ordinal))
                stripped = stripped[_rootPrefix.Length..];
            else if (string.Equals(stripped, _rootPrefix.TrimEnd('/'), StringComparison.Ordinal))
                stripped = string.Empty;
        }

        if (string.IsNullOrEmpty(stripped))
            return "\\";

        // The trailing slash is dropped, so "a/b/" and "a/b" give the same path "\\a\\b".
        return "\\" + stripped.TrimEnd('/').Replace('/', '\\');
    }

    /// <summary>
    /// What prefix should I use to list <i>this child&apos;s</i> siblings in S3?
    /// Used to enumerate directories: the caller knows which directory
    /// they&apos;re enumerating via the parent path; this returns that
    /// directory&apos;s S3 prefix (with trailing slash).
    /// </summary>
    public string ParentPrefixOf(string remoteKey)
    {
        if (string.IsNullOrEmpty(remoteKey))
            return string.Empty;

        // For example, "a/b/c.txt" gives "a/b/". A key with no slash gives "".
        var slashed = remoteKey.LastIndexOf('/');
        if (slashed >= 0)
            return remoteKey[..(slashed + 1)];
        return string.Empty;
    }

    /// <summary>
    /// Last segment of a key. <c>"a/b/c.txt"</c> → <c>"c.txt"</c>.
    /// </summary>
    public string NameOf(string remoteKey)
    {
        if (string.IsNullOrEmpty(remoteKey))
            return string.Empty;

        var slashed = remoteKey.LastIndexOf('/');
        // A key ending in "/" gives "".
        return slashed >= 0 ? remoteKey[(slashed + 1)..] : remoteKey;
    }
}
