using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Foundation.S3.SigV4;

/// <summary>
/// The hashing, key-derivation and encoding steps of the public SigV4 algorithm, shared by
/// <see cref="Foundation.S3.Auth.SigV4Signer"/> and the client.
/// </summary>
public static class SigV4Primitives
{
    private const string ALGORITHM = "AWS4-HMAC-SHA256";

    /// <summary>
    /// "AWS4-HMAC-SHA256\n" + timestamp + "\n" + scope + "\n" + hex SHA-256 of the canonical request.
    /// </summary>
    public static string BuildStringToSign(string amzDate, string credentialScope, string canonicalRequest)
    {
        return ALGORITHM + "\n" + amzDate + "\n" + credentialScope + "\n" + HexSha256(Encoding.UTF8.GetBytes(canonicalRequest));
    }

    /// <summary>
    /// Canonical query string: each name and value decoded, then URI-encoded (slash included),
    /// sorted by name then value, a bare name given an empty value ("?uploads" gives "uploads=").
    /// A leading "?" is ignored; <paramref name="excludeName"/>, when given, is left out (the
    /// signature parameter of a presigned URL).
    /// </summary>
    public static string CanonicalizeQuery(string? query, string? excludeName)
    {
        if (string.IsNullOrEmpty(query)) return string.Empty;
        if (query[0] == '?') query = query.Substring(1);

        var pairs = new List<KeyValuePair<string, string>>();
        foreach (string part in query.Split('&'))
        {
            if (part.Length == 0) continue;
            int eq = part.IndexOf('=');
            string name = Uri.UnescapeDataString(eq < 0 ? part : part.Substring(0, eq));
            string value = eq < 0 ? string.Empty : Uri.UnescapeDataString(part.Substring(eq + 1));
            if (excludeName != null && string.Equals(name, excludeName, StringComparison.Ordinal)) continue;
            pairs.Add(new KeyValuePair<string, string>(UriEncode(name, true), UriEncode(value, true)));
        }

        return string.Join("&", pairs
            .OrderBy(p => p.Key, StringComparer.Ordinal)
            .ThenBy(p => p.Value, StringComparer.Ordinal)
            .Select(p => p.Key + "=" + p.Value));
    }

    /// <summary>Replaces every run of spaces and tabs with one space (the caller trims).</summary>
    public static string CollapseWhitespace(string? value)
    {
        if (string.IsNullOrEmpty(value)) return string.Empty;
        var sb = new StringBuilder(value.Length);
        bool inRun = false;
        foreach (char c in value)
        {
            if (c == ' ' || c == '\t')
            {
                if (!inRun) sb.Append(' ');
                inRun = true;
            }
            else
            {
                sb.Append(c);
                inRun = false;
            }
        }
        return sb.ToString();
    }

    /// <summary>
    /// kSigning = HMAC(HMAC(HMAC(HMAC("AWS4" + secret, date), region), service), "aws4_request").
    /// </summary>
    public static byte[] DeriveSigningKey(string secret, string dateStamp, string region, string service)
    {
        byte[] kDate = Hmac(Encoding.UTF8.GetBytes("AWS4" + secret), dateStamp);
        byte[] kRegion = Hmac(kDate, region);
        byte[] kService = Hmac(kRegion, service);
        return Hmac(kService, "aws4_request");
    }

    /// <summary>Lowercase hex of HMAC-SHA256(key, UTF-8 data).</summary>
    public static string HexHmac(byte[] key, string data)
    {
        return Convert.ToHexStringLower(Hmac(key, data));
    }

    /// <summary>Lowercase hex of the SHA-256 of the bytes.</summary>
    public static string HexSha256(byte[] data)
    {
        return Convert.ToHexStringLower(SHA256.HashData(data));
    }

    /// <summary>Lowercase hex of the SHA-256 of the stream from its current position to its end.</summary>
    public static string HexSha256(Stream data)
    {
        return Convert.ToHexStringLower(SHA256.HashData(data));
    }

    /// <summary>
    /// Percent-encodes (uppercase hex, UTF-8) everything but A-Z a-z 0-9 - _ . ~, and the slash
    /// too when <paramref name="encodeSlash"/> is set.
    /// </summary>
    public static string UriEncode(string? input, bool encodeSlash)
    {
        if (string.IsNullOrEmpty(input)) return string.Empty;
        var sb = new StringBuilder(input.Length);
        foreach (byte b in Encoding.UTF8.GetBytes(input))
        {
            char c = (char)b;
            if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '~' || (c == '/' && !encodeSlash))
                sb.Append(c);
            else
                sb.Append('%').Append(b.ToString("X2"));
        }
        return sb.ToString();
    }

    private static byte[] Hmac(byte[] key, string data)
    {
        return HMACSHA256.HashData(key, Encoding.UTF8.GetBytes(data));
    }
}
