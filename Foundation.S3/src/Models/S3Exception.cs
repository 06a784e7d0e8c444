using System;
using System.Net;

namespace Foundation.S3.Models;

/// <summary>
/// Carries the HTTP status, the parsed error code and raw body of a failed request.
/// </summary>
public class S3Exception : Exception
{
    /// <summary>The HTTP status of the final response, for caller introspection.</summary>
    public HttpStatusCode StatusCode { get; }

    /// <summary>The parsed S3 &lt;Code&gt; element (e.g. "SlowDown", "NoSuchKey"), or "Unknown".</summary>
    public string Code { get; }

    /// <summary>
    /// Raw response text kept for diagnostics; may be null.
    /// </summary>
    public string? ResponseBody { get; }

    /// <summary>Value of the Retry-After header parsed as a delay, or null when absent.</summary>
    public TimeSpan? RetryAfter { get; }

    /// <summary>
    /// Message example: code "NoSuchKey" with status 404 gives "S3 error: NoSuchKey (404 NotFound)
    /// — ...".
    /// </summary>
    public S3Exception(HttpStatusCode statusCode, string code, string message, string? responseBody, TimeSpan? retryAfter = null)
        : base($"S3 error: {code} ({(int)statusCode} {statusCode}) — {message}")
    {
        StatusCode = statusCode;
        Code = code;
        ResponseBody = responseBody;
        RetryAfter = retryAfter;
    }
}
