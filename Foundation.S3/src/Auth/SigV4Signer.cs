namespace Foundation.S3.Auth;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Foundation.S3.SigV4;

/// <summary>
/// SigV4 request signing for S3 (service <c>"s3"</c>).
///
/// <para>
/// Credentials (access key id, secret) are resolved by the caller and passed in explicitly. No
/// environment, profile, vault or other implicit resolution happens inside the signer.
/// </para>
///
/// <para>
/// Unless the caller supplies a precomputed payload hash, payload hashing is buffered: the signer reads the entire request body and hashes it.
/// </para>
/// </summary>
public static class SigV4Signer
{
    // ---- SigV4 constants --------------------------------------------------------------------------------------------------------------------------------------

    private const string ALGORITHM = "AWS4-HMAC-SHA256";
    private const string SCOPE_SUFFIX = "aws4_request";

    /// <summary>
    /// Sentinel payload hash that means "the body is not signed". Passing this to <see cref="SignAsync"/> via
    /// <paramref name="usePrecomputedHash"/> makes the signer skip buffering the request body. Used by callers that wrap the outgoing transport in an
    /// aws-chunked encoder: the outer Authorization signature still has to be computed, but reading
    /// the body once for the outer hash and again for the chunked framing would double the byte cost of every upload.
    ///
    /// Values match the real AWS service value verbatim, so the string is interoperable with actual AWS.
    /// </summary>
    public const string UNSIGNED_PAYLOAD_HASH = "UNSIGNED-PAYLOAD";

    // ---- SigV4 signer -----------------------------------------------------------------------------------------------------------------------------------------

    /// <summary>
    /// Sign an HTTP request with SigV4, mutating it by adding the <c>x-amz-date</c>, <c>x-amz-content-sha256</c> and <c>Authorization</c> headers
    /// (and <c>Host</c> when it is missing).
    ///
    /// The request must have an absolute URI (scheme + host + path). The payload hash is computed by buffering the content stream; the caller is responsible for ensuring
    /// the content is replayable (no consume-once <c>StreamContent</c> that cannot be rewound).
    /// </summary>
    /// <param name="request">The outgoing HTTP request, mutated in place with the SigV4 headers.</param>
    /// <param name="accessKeyId">The access key id, included in the <c>Credential=</c> scope.</param>
    /// <param name="secretAccessKey">The secret access key, used (with the date, region and service) to derive the signing key.</param>
    /// <param name="region">The AWS region the request targets.</param>
    /// <param name="service">The AWS service name (<c>"s3"</c> for S3).</param>
    /// <param name="utcNow">The request timestamp, rendered into <c>x-amz-date</c>.</param>
    /// <param name="usePrecomputedHash">
    /// When non-null, skip body hashing and use the supplied value verbatim as <c>x-amz-content-sha256</c> and as the payload hash placed in the canonical request.
    /// Set to <see cref="UNSIGNED_PAYLOAD_HASH"/> for the AWS chunked-signing flow: the outer Authorization signature covers method, path, query and the
    /// signed headers (none of which depend on the body). Passing <see cref="UNSIGNED_PAYLOAD_HASH"/> avoids
    /// hashing a body that the very next step is going to re-read.
    /// When null (the default), the signer buffers the body and computes its SHA-256, the standard non-chunked SigV4 behaviour.
    /// </param>
    public static async Task SignAsync(HttpRequestMessage request, string accessKeyId, string secretAccessKey, string region, string service, DateTime utcNow, string usePrecomputedHash = null)
    {
        if (request == null)
        {
            throw new ArgumentNullException(nameof(request));
        }
        if (request.RequestUri == null)
        {
            throw new InvalidOperationException("Request URI is required.");
        }

        // Converting here means a Local-kind value still yields a UTC timestamp; the date stamp
        // and the x-amz-date header are both cut from this one value so they cannot disagree
        // across midnight.
        DateTime now = utcNow.ToUniversalTime();
        string amzDate = now.ToString("yyyyMMddTHHmmssZ", System.Globalization.CultureInfo.InvariantCulture);
        // The first eight characters are yyyyMMdd, e.g. "20240115T093000Z" gives "20240115" for
        // the scope and key derivation.
        string dateStamp = amzDate.Substring(0, 8);
        string credentialScope = $"{dateStamp}/{region}/{service}/{SCOPE_SUFFIX}";

        // Ensure Host is present (sign it; AWS always signs host).
        if (!request.Headers.Contains("Host"))
        {
            Uri uri = request.RequestUri;
            // A non-default port is part of the signed host value, e.g. "minio.local:9000"; for
            // default ports the bare host is used, which matches what the client sends.
            string hostValue = uri.IsDefaultPort ? uri.Host : $"{uri.Host}:{uri.Port}";
            request.Headers.TryAddWithoutValidation("Host", hostValue);
        }

        // x-amz-date must be present before canonicalization (it's a signed header).
        request.Headers.TryAddWithoutValidation("x-amz-date", amzDate);

        // A precomputed value is never checked against the body; whatever is passed becomes both
        // the header and the last canonical-request line, so it must match what the server will
        // hash or be the unsigned sentinel.
        string payloadHash = usePrecomputedHash ?? await HashBodyAsync(request.Content).ConfigureAwait(false);
        request.Headers.TryAddWithoutValidation("x-amz-content-sha256", payloadHash);

        // Headers that will be signed: host, x-amz-content-sha256, x-amz-date and every other x-amz-* header present on the request or its content.
        List<string> signedHeaders = new List<string>() { "host", "x-amz-content-sha256", "x-amz-date" };
        foreach (KeyValuePair<string, IEnumerable<string>> hdr in EnumerateAllHeaders(request))
        {
            string name = hdr.Key.ToLowerInvariant();
            // The three fixed names are skipped and duplicates are filtered, so each header
            // appears once in SignedHeaders even when it sits on both request and content headers.
            if (name.StartsWith("x-amz-") && name != "x-amz-content-sha256" && name != "x-amz-date" && !signedHeaders.Contains(name))
            {
                signedHeaders.Add(name);
            }
        }

        // Ordinal sort on lowercase names gives the ordering SigV4 requires; the same list feeds
        // the Authorization header and the canonical request, so both must see this order.
        signedHeaders.Sort(StringComparer.Ordinal);
        string signedHeaderList = string.Join(";", signedHeaders);

        string canonicalRequest = BuildCanonicalRequest(request, signedHeaders, payloadHash);
        string stringToSign = SigV4Primitives.BuildStringToSign(amzDate, credentialScope, canonicalRequest);
        byte[] signingKey = DeriveSigningKey(secretAccessKey, dateStamp, region, service);
        string signature = SigV4Primitives.HexHmac(signingKey, stringToSign);

        // Any later change to a signed header, the path or the query invalidates this signature;
        // signing has to be the final mutation before sending.
        string authorization = $"{ALGORITHM} Credential={accessKeyId}/{credentialScope}, SignedHeaders={signedHeaderList}, Signature={signature}";
        // TryAddWithoutValidation adds rather than replaces, so signing the same request twice
        // leaves duplicate headers.
        request.Headers.TryAddWithoutValidation("Authorization", authorization);
    }

    /// <summary>
    /// Build the SigV4 canonical request as specified by AWS.
    ///
    /// Format:
    /// <code>
    /// CanonicalRequest =
    ///   HTTPRequestMethod + '\n' +
    ///   CanonicalURI + '\n' +
    ///   CanonicalQueryString + '\n' +
    ///   CanonicalHeaders + '\n' +
    ///   SignedHeaders + '\n' +
    ///   HexEncode(Hash(RequestPayload))
    /// </code>
    /// </summary>
    internal static string BuildCanonicalRequest(HttpRequestMessage request, List<string> signedHeaders, string hashedPayload)
    {
        // The method is uppercased because the canonical form is case-sensitive and custom methods
        // may arrive in lower case.
        string method = request.Method.Method.ToUpperInvariant();
        Uri uri = request.RequestUri;
        string canonicalUri = CanonicalizePath(uri.AbsolutePath);
        // The raw query including its leading "?" is passed on; SigV4Primitives is relied on to
        // sort and encode parameters.
        string canonicalQuery = SigV4Primitives.CanonicalizeQuery(uri.Query, null);
        string canonicalHeaders = CanonicalizeHeaders(request, signedHeaders);
        string signedHeaderList = string.Join(";", signedHeaders);

        return method + "\n" + canonicalUri + "\n" + canonicalQuery + "\n" + canonicalHeaders + "\n" + signedHeaderList + "\n" + hashedPayload;
    }

    /// <summary>
    /// Canonicalise the URI path per AWS SigV4: URI-encode each path segment using the canonical set (slash not encoded), preserving a trailing slash.
    /// Path segments are first decoded, then re-encoded, so the on-the-wire value is normalised regardless of how it arrived.
    /// </summary>
    internal static string CanonicalizePath(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return "/";
        }

        // Splitting keeps empty segments, so a leading slash, doubled slashes and a trailing slash
        // all survive the join unchanged.
        string[] segments = path.Split('/');
        for (int i = 0; i < segments.Length; i++)
        {
            string segment = segments[i];

            // Decode first so the encoder walks the canonical (decoded) form. This also normalises already-encoded
            // input from callers that pass URIs from a parser that escaped them.
            string decoded = Uri.UnescapeDataString(segment);
            // Slash is encoded here, but segments never contain one after the split, so the
            // flag only matters for a decoded "%2F", which does get encoded.
            segments[i] = UriEncode(decoded, true);
        }

        return string.Join("/", segments);
    }

    internal static string CanonicalizeHeaders(HttpRequestMessage request, List<string> signedHeaders)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        foreach (string name in signedHeaders.OrderBy(h => h, StringComparer.Ordinal))
        {
            string value = GetHeaderValue(request, name);
            // Whitespace runs are collapsed and the value trimmed, so " a   b " is signed as "a
            // b".
            sb.Append(name).Append(':').Append(SigV4Primitives.CollapseWhitespace(value).Trim()).Append('\n');
        }

        return sb.ToString();
    }

    private static string GetHeaderValue(HttpRequestMessage request, string lowercaseName)
    {
        // Request and content headers
        foreach (KeyValuePair<string, IEnumerable<string>> kvp in EnumerateAllHeaders(request))
        {
            // Header collections may report names in any case, so the match ignores case while the
            // canonical output uses the lowercase name.
            if (string.Equals(kvp.Key, lowercaseName, StringComparison.OrdinalIgnoreCase))
            {
                // Multiple values for one header are joined with commas in their stored order.
                return string.Join(",", kvp.Value);
            }
        }

        // A signed header that is absent canonicalizes as "name:" with an empty value.
        return string.Empty;
    }

    private static IEnumerable<KeyValuePair<string, IEnumerable<string>>> EnumerateAllHeaders(HttpRequestMessage request)
    {
        foreach (KeyValuePair<string, IEnumerable<string>> kvp in request.Headers)
        {
            yield return new KeyValuePair<string, IEnumerable<string>>(kvp.Key, kvp.Value);
        }

        // Content headers live in a separate collection, so x-amz-* headers set on the content are
        // still found and signed.
        if (request.Content != null)
        {
            foreach (KeyValuePair<string, IEnumerable<string>> kvp in request.Content.Headers)
            {
                yield return new KeyValuePair<string, IEnumerable<string>>(kvp.Key, kvp.Value);
            }
        }
    }

    // ---- SigV4 primitives -------------------------------------------------------------------------------------------------------------------------------------

    /// <summary>Derive the SigV4 signing key. See the AWS SigV4 specification: four HMAC-SHA256 steps over the date, region, service and the "aws4_request" sentinel.</summary>
    public static byte[] DeriveSigningKey(string secret, string dateStamp, string region, string service)
    {
        return SigV4Primitives.DeriveSigningKey(secret, dateStamp, region, service);
    }

    /// <summary>URI-encode per AWS SigV4: unreserved characters pass through; everything else is percent-encoded.</summary>
    internal static string UriEncode(string input, bool encodeSlash)
    {
        return SigV4Primitives.UriEncode(input, encodeSlash);
    }

    /// <summary>Lowercase hex encoding of the SHA-256 digest of the byte array.</summary>
    public static string HexSha256(byte[] data)
    {
        return SigV4Primitives.HexSha256(data);
    }

    /// <summary>Lowercase hex of the SHA-256 of the given stream contents.</summary>
    public static string HexSha256(Stream data)
    {
        return SigV4Primitives.HexSha256(data);
    }

    private static async Task<string> HashBodyAsync(HttpContent content)
    {
        if (content == null)
        {
            // A missing body hashes as the SHA-256 of zero bytes, which is what the server
            // computes for an empty payload.
            return SigV4Primitives.HexSha256(Array.Empty<byte>());
        }

        // Reads the whole body into memory. The content must be able to serialize again
        // afterwards, because the transport sends it a second time.
        byte[] bytes = await content.ReadAsByteArrayAsync().ConfigureAwait(false);
        return SigV4Primitives.HexSha256(bytes);
    }
}
