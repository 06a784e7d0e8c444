namespace Foundation.WebDAV.Protocol;

/// <summary>
/// One &lt;D:response&gt; of a PROPFIND multistatus reply: the href as the server sent it and the
/// properties found (null when the server did not report them).
/// </summary>
public sealed class WebDavResource
{
    public string Href { get; init; } = string.Empty;
    public bool IsCollection { get; init; }
    public long? ContentLength { get; init; }
    public string? ContentType { get; init; }
    /// <summary>As sent, quotes included, e.g. "\"abc\"".</summary>
    public string? ETag { get; init; }
    public DateTime? LastModifiedUtc { get; init; }
    public DateTime? CreationDateUtc { get; init; }
}
