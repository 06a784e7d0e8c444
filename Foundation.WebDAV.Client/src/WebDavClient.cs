/*
 * Wraps one HttpClient to send WebDAV requests (PROPFIND, GET, PUT, DELETE, MKCOL, COPY, MOVE) to
 * paths resolved against a configured base address. Each public method turns a key into a URI
 * through ResolveUri and sends one request. It then passes the response to EnsureSuccessAsync,
 * which turns failure statuses into typed exceptions. PROPFIND replies are parsed by
 * MultiStatusReader into WebDavResource entries, while GET hands the still-open response to the
 * caller.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using Foundation.WebDAV.Protocol;

namespace Foundation.WebDAV.Client;

public sealed class WebDavClient : IDisposable
{
    /// <summary>
    /// The same fixed property list is sent with every PROPFIND, for both Stat and List.
    /// </summary>
    private const string PROPFIND_BODY =
        "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
        "<D:propfind xmlns:D=\"DAV:\"><D:prop>" +
        "<D:displayname/><D:resourcetype/><D:getcontentlength/>" +
        "<D:getcontenttype/><D:getlastmodified/><D:creationdate/>" +
        "<D:getetag/></D:prop></D:propfind>";

    private readonly WebDavClientOptions _opts;
    private readonly HttpClient _http;
    private readonly bool _ownsHttp;

    public WebDavClient(WebDavClientOptions opts)
    {
        // Validate throws before any HttpClient is built if BaseAddress is null or relative.
        opts.Validate();
        _opts = opts;
        // A handler supplied by the caller is not disposed with the client (disposeHandler is
        // false). A SocketsHttpHandler created here is disposed with it.
        var handler = opts.InnerHandler ?? new SocketsHttpHandler();
        _http = new HttpClient(handler, disposeHandler: opts.InnerHandler is null)
        {
            BaseAddress = opts.BaseAddress,
            Timeout = opts.Timeout,
        };
        // ParseAdd throws FormatException for a malformed user agent, so bad options fail at
        // construction.
        if (!string.IsNullOrEmpty(opts.UserAgent))
            _http.DefaultRequestHeaders.UserAgent.ParseAdd(opts.UserAgent);
        _ownsHttp = true;
    }

    public Uri BaseAddress => _opts.BaseAddress;

    // ---------- PROPFIND ----------
    public async Task<WebDavResource?> StatAsync(string key, CancellationToken ct = default)
    {
        // Depth 0 asks only about the resource itself. An empty multistatus yields null, but a 404
        // throws WebDavNotFoundException rather than returning null.
        using var resp = await SendPropFindAsync(key, "0", ct).ConfigureAwait(false);
        await EnsureSuccessAsync(resp, "PROPFIND", key, ct).ConfigureAwait(false);
        using var body = await resp.Content.ReadAsStreamAsync(ct).ConfigureAwait(false);
        var resources = await MultiStatusReader.ReadAsync(body, ct).ConfigureAwait(false);
        return resources.Count > 0 ? resources[0] : null;
    }

    public async Task<IReadOnlyList<WebDavResource>> ListAsync(string key, CancellationToken ct = default)
    {
        // Depth 1 asks for the resource and its immediate members. The list is returned exactly as
        // MultiStatusReader parsed it.
        using var resp = await SendPropFindAsync(key, "1", ct).ConfigureAwait(false);
        await EnsureSuccessAsync(resp, "PROPFIND", key, ct).ConfigureAwait(false);
        using var body = await resp.Content.ReadAsStreamAsync(ct).ConfigureAwait(false);
        return await MultiStatusReader.ReadAsync(body, ct).ConfigureAwait(false);
    }

    private Task<HttpResponseMessage> SendPropFindAsync(string key, string depth, CancellationToken ct)
    {
        var req = new HttpRequestMessage(PropFindMethod, ResolveUri(key))
        {
            Content = new StringContent(PROPFIND_BODY, Encoding.UTF8, "application/xml"),
        };
        req.Headers.Add("Depth", depth);
        // ResponseHeadersRead returns once headers arrive, so callers stream the body instead of
        // having it buffered.
        return _http.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, ct);
    }

    // ---------- GET / PUT / DELETE ----------
    public async Task<HttpResponseMessage> GetAsync(string key, long? rangeStart = null, long? rangeEnd = null,
        string? ifMatchEtag = null, CancellationToken ct = default)
    {
        var req = new HttpRequestMessage(HttpMethod.Get, ResolveUri(key));
        // The Range header is only set when rangeStart is given. With rangeStart 100 and no
        // rangeEnd it becomes "bytes=100-", and a rangeEnd without a start is ignored.
        if (rangeStart is not null)
            req.Headers.Range = new RangeHeaderValue(rangeStart, rangeEnd);
        if (!string.IsNullOrEmpty(ifMatchEtag))
            req.Headers.IfMatch.Add(new EntityTagHeaderValue(QuoteEtagIfNeeded(ifMatchEtag)));
        // On success the response is returned undisposed and the caller owns it. On any failure it
        // is disposed here before the exception propagates.
        var resp = await _http.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, ct).ConfigureAwait(false);
        try
        {
            await EnsureSuccessAsync(resp, "GET", key, ct).ConfigureAwait(false);
            return resp;
        }
        catch
        {
            resp.Dispose();
            throw;
        }
    }

    public async Task<string?> PutAsync(string key, Stream content, long? contentLength = null,
        string? contentType = null, string? ifMatchEtag = null, CancellationToken ct = default)
    {
        var req = new HttpRequestMessage(HttpMethod.Put, ResolveUri(key)) { Content = new StreamContent(content) };
        // If no length is given, StreamContent can compute one only for a seekable stream.
        if (contentLength is not null) req.Content.Headers.ContentLength = contentLength;
        if (!string.IsNullOrEmpty(contentType))
            req.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(contentType);
        if (!string.IsNullOrEmpty(ifMatchEtag))
            req.Headers.IfMatch.Add(new EntityTagHeaderValue(QuoteEtagIfNeeded(ifMatchEtag)));
        using var resp = await _http.SendAsync(req, ct).ConfigureAwait(false);
        await EnsureSuccessAsync(resp, "PUT", key, ct).ConfigureAwait(false);
        // Returns the server's ETag in its quoted form, or null when the response carries none.
        return resp.Headers.ETag?.Tag;
    }

    public async Task DeleteAsync(string key, CancellationToken ct = default)
    {
        using var resp = await _http.SendAsync(
            new HttpRequestMessage(HttpMethod.Delete, ResolveUri(key)), ct).ConfigureAwait(false);
        await EnsureSuccessAsync(resp, "DELETE", key, ct).ConfigureAwait(false);
    }

    public async Task CreateCollectionAsync(string key, CancellationToken ct = default)
    {
        using var resp = await _http.SendAsync(
            new HttpRequestMessage(MkColMethod, ResolveUri(key)), ct).ConfigureAwait(false);
        await EnsureSuccessAsync(resp, "MKCOL", key, ct).ConfigureAwait(false);
    }

    public Task CopyAsync(string srcKey, string dstKey, bool overwrite = false, CancellationToken ct = default)
        => SendDestinationAsync(CopyMethod, srcKey, dstKey, overwrite, ct);

    public Task MoveAsync(string srcKey, string dstKey, bool overwrite = false, CancellationToken ct = default)
        => SendDestinationAsync(MoveMethod, srcKey, dstKey, overwrite, ct);

    private async Task SendDestinationAsync(HttpMethod method, string srcKey, string dstKey, bool overwrite, CancellationToken ct)
    {
        var req = new HttpRequestMessage(method, ResolveUri(srcKey));
        // The destination is built with the same key escaping and base resolution as the source.
        req.Headers.Add("Destination", ResolveUri(dstKey).ToString());
        // With "F", a server following WebDAV rejects an existing destination with 412, which
        // surfaces as WebDavPreconditionFailedException.
        req.Headers.Add("Overwrite", overwrite ? "T" : "F");
        using var resp = await _http.SendAsync(req, ct).ConfigureAwait(false);
        await EnsureSuccessAsync(resp, method.Method, srcKey, ct).ConfigureAwait(false);
    }

    private Uri ResolveUri(string key)
    {
        // A null or empty key targets the base address itself.
        if (string.IsNullOrEmpty(key)) return _opts.BaseAddress;
        var escaped = EscapeKey(key);
        return new Uri(_opts.BaseAddress, escaped);
    }

    private static string EscapeKey(string key)
    {
        // Each segment is escaped on its own so "/" stays a path separator. For example, "a b/c#d"
        // becomes "a%20b/c%23d".
        var segs = key.Split('/');
        for (int i = 0; i < segs.Length; i++) segs[i] = Uri.EscapeDataString(segs[i]);
        return string.Join("/", segs);
    }

    private static string QuoteEtagIfNeeded(string etag)
        => etag.Length > 0 && etag[0] == '"' && etag[^1] == '"' ? etag : "\"" + etag + "\"";

    private static async Task EnsureSuccessAsync(HttpResponseMessage resp, string method, string key, CancellationToken ct)
    {
        // Any 2xx, including 207 Multi-Status, counts as success.
        if (resp.IsSuccessStatusCode || resp.StatusCode == HttpStatusCode.MultiStatus) return;
        string body = string.Empty;
        // A failure while reading the body is swallowed, so the status-based exception is still
        // thrown, with an empty body.
        try { body = await resp.Content.ReadAsStringAsync(ct).ConfigureAwait(false); } catch { }
        // 404 and 412 get dedicated subclasses so callers can catch them by type, and every other
        // status becomes a plain WebDavException.
        switch (resp.StatusCode)
        {
            case HttpStatusCode.NotFound: throw new WebDavNotFoundException(method, key, body);
            case HttpStatusCode.PreconditionFailed: throw new WebDavPreconditionFailedException(method, key, body);
            default: throw new WebDavException(resp.StatusCode, method, key, body);
        }
    }

    /// <summary>
    /// HttpMethod has no built-in WebDAV verbs, so these are created once and shared by all
    /// requests.
    /// </summary>
    private static readonly HttpMethod PropFindMethod = new("PROPFIND");
    private static readonly HttpMethod MkColMethod = new("MKCOL");
    private static readonly HttpMethod CopyMethod = new("COPY");
    private static readonly HttpMethod MoveMethod = new("MOVE");

    public void Dispose()
    {
        // Whether the underlying handler is disposed too was decided by disposeHandler in the
        // constructor.
        if (_ownsHttp) _http.Dispose();
    }
}
