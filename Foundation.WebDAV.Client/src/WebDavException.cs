/*
 * Exceptions for failed WebDAV responses, carrying the HTTP status and whatever response body
 * could be read. The first constructor formats a message such as "WebDAV GET a/b failed: HTTP 404
 * NotFound.". The two subclasses fix the status at 412 or 404 so these cases can be caught by
 * type.
 */
using System.Net;

namespace Foundation.WebDAV.Client;

public class WebDavException : Exception
{
    public HttpStatusCode StatusCode { get; }
    public string ResponseBody { get; }

    public WebDavException(HttpStatusCode statusCode, string method, string uri, string responseBody)
        : base($"WebDAV {method} {uri} failed: HTTP {(int)statusCode} {statusCode}.")
    {
        StatusCode = statusCode;
        ResponseBody = responseBody;
    }

    /// <summary>
    /// This constructor takes a caller-written message instead of the formatted one.
    /// </summary>
    public WebDavException(HttpStatusCode statusCode, string message, string responseBody)
        : base(message)
    {
        StatusCode = statusCode;
        ResponseBody = responseBody;
    }
}

public sealed class WebDavPreconditionFailedException : WebDavException
{
    public WebDavPreconditionFailedException(string method, string uri, string responseBody)
        : base(HttpStatusCode.PreconditionFailed, method, uri, responseBody) { }
}

public sealed class WebDavNotFoundException : WebDavException
{
    public WebDavNotFoundException(string method, string uri, string responseBody)
        : base(HttpStatusCode.NotFound, method, uri, responseBody) { }
}
