using System;
using System.Text.RegularExpressions;

namespace Foundation;

/// <summary>
/// Scrubber for logging sensitive data like keys, bucket names, and endpoints.
/// Hides sensitive parts while keeping enough info for debugging.
/// </summary>
public static class LogScrubber
{
    /// <summary>
    /// Scrubs a string by showing only first and last N characters, masking the middle.
    /// </summary>
    public static string Mask(string? value, int visibleChars = 2)
    {
        if (string.IsNullOrEmpty(value))
            return string.Empty;

        if (visibleChars < 1)
            visibleChars = 1;

        // Masking needs at least one hidden character; with 2 visible, "abcd" (4 < 5) becomes
        // "***" while "abcde" becomes "ab***de".
        if (value.Length < visibleChars * 2 + 1)
            return "***";

        var prefix = value[..visibleChars];
        var suffix = value[^visibleChars..];
        return $"{prefix}***{suffix}";
    }

    /// <summary>
    /// Scrubs a path/key while preserving structure.
    /// For "user-files/123/photo.jpg" -> "**********/***/*****.jpg" (extensions are kept)
    /// </summary>
    public static string Key(string? key)
    {
        if (string.IsNullOrEmpty(key))
            return string.Empty;

        // Empty segments from leading, trailing or double slashes are kept, so the slash layout
        // survives.
        var parts = key.Split('/');
        for (int i = 0; i < parts.Length; i++)
        {
            parts[i] = MaskSegment(parts[i]);
        }
        return string.Join("/", parts);
    }

    /// <summary>
    /// Simple file/folder name scrubbing - just first letter + ***
    /// Used for friendly names that don't have specific patterns.
    /// </summary>
    public static string FriendlyName(string? name)
    {
        if (string.IsNullOrEmpty(name))
            return string.Empty;

        if (name.Length == 1)
            return "*";

        // Every name of two or more characters gives four output characters, so the length is
        // hidden.
        return $"{name[0]}***";
    }

    /// <summary>
    /// Scrubs an endpoint URL, showing only the domain pattern.
    /// For "https://abc123.r2.cloudflarestorage.com" -> "https://***.cloudflarestorage.com"
    /// </summary>
    public static string Endpoint(string? url)
    {
        if (string.IsNullOrEmpty(url))
            return string.Empty;

        try
        {
            // A relative or malformed URL throws here and falls to the catch, which returns only
            // "***".
            var uri = new Uri(url);
            var host = uri.Host;

            // For IP addresses, just scrub the whole thing
            if (IsIpAddress(host))
                return $"{uri.Scheme}://***";

            // For domain names, keep the last two parts (TLD + root)
            var parts = host.Split('.');
            if (parts.Length >= 2)
            {
                var domain = string.Join(".", parts[^2..]);
                return $"{uri.Scheme}://***.{domain}";
            }

            return $"{uri.Scheme}://***";
        }
        catch
        {
            return "***";
        }
    }

    /// <summary>
    /// Scrubs a bucket name, showing only first 2 and last 2 characters.
    /// </summary>
    public static string Bucket(string? bucket) => Mask(bucket, visibleChars: 2);

    private static string MaskSegment(string seg)
    {
        if (string.IsNullOrEmpty(seg))
            return seg;

        // Check if this looks like a file with extension
        var dotIndex = seg.LastIndexOf('.');
        // A leading dot (".env") or a trailing dot has no extension and is fully masked.
        if (dotIndex > 0 && dotIndex < seg.Length - 1)
        {
            var name = seg[..dotIndex];
            var extension = seg[dotIndex..]; // includes the dot

            // Each char becomes *, keep the extension
            var maskedName = new string('*', name.Length);
            return $"{maskedName}{extension}";
        }

        // No extension or simple segment - all chars become *
        return new string('*', seg.Length);
    }

    private static readonly Regex s_ipPattern = new(@"^\d{1,3}(\.\d{1,3}){3}$", RegexOptions.Compiled);

    private static bool IsIpAddress(string host) => s_ipPattern.IsMatch(host);

    /// <summary>
    /// Most patterns capture the key name in $1 and replace only the value, so the field stays
    /// readable.
    /// </summary>
    private static readonly (Regex Regex, string Replacement)[] s_secretPatterns =
    [
        (new Regex(@"Signature=[0-9a-fA-F]{16,}", RegexOptions.Compiled), "Signature=***"),
        (new Regex(@"(X-Amz-Credential=)[^&\s]+", RegexOptions.IgnoreCase | RegexOptions.Compiled), "$1***"),
        (new Regex(@"(X-Amz-Security-Token=)[^&\s]+", RegexOptions.IgnoreCase | RegexOptions.Compiled), "$1***"),
        (new Regex(@"\bBearer\s+[A-Za-z0-9._\-]+", RegexOptions.IgnoreCase | RegexOptions.Compiled), "Bearer ***"),
        (new Regex(@"\b(?:AKIA|ASIA|AGPA|AIDA|AROA|ANPA|ANVA|AIPA)[0-9A-Z]{16}\b", RegexOptions.Compiled), "***AWS-KEY-ID***"),
        (new Regex(@"(?i)(secret[_-]?access[_-]?key\s*[=:]\s*[""']?)[^""'\s,}]+", RegexOptions.Compiled), "$1***"),
        (new Regex(@"\bik-[0-9a-f]{24,}\b", RegexOptions.Compiled), "ik-***"),
        (new Regex(@"(?i)(x-api-key[""']?\s*[:=]\s*[""']?)([^\s,;""']+)", RegexOptions.Compiled), "$1***"),
        (new Regex(@"(?i)(X-EvsaTia-Plane-Secret[""']?\s*[:=]\s*[""']?)([^\s,;""']+)", RegexOptions.Compiled), "$1***"),
    ];

    /// <summary>
    /// Defense-in-depth: regex-masks known secret shapes (AWS keys, AWS V4 query params,
    /// Bearer tokens, Infisical IDs, x-api-key, plane secret) anywhere in a log message.
    /// </summary>
    public static string? ScrubSecrets(string? message)
    {
        if (string.IsNullOrEmpty(message))
            return message;

        var result = message;
        // Patterns run in order, each over the previous output.
        foreach (var (regex, replacement) in s_secretPatterns)
            result = regex.Replace(result, replacement);
        return result;
    }
}
