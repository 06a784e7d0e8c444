using System.Globalization;
using System.Xml.Linq;

namespace Foundation.WebDAV.Protocol;

/// <summary>
/// Reads a 207 multistatus body into one WebDavResource per &lt;D:response&gt;, in document order.
/// Only properties inside a propstat whose status is 2xx are taken; a propstat listing properties
/// the server does not have (404) is skipped.
/// </summary>
public static class MultiStatusReader
{
    private static readonly XNamespace D = "DAV:";

    public static async Task<IReadOnlyList<WebDavResource>> ReadAsync(Stream stream, CancellationToken ct = default)
    {
        var doc = await XDocument.LoadAsync(stream, LoadOptions.None, ct).ConfigureAwait(false);
        var list = new List<WebDavResource>();
        foreach (var response in doc.Descendants(D + "response"))
        {
            var props = response.Elements(D + "propstat")
                .Where(ps => IsSuccess((string?)ps.Element(D + "status")))
                .SelectMany(ps => ps.Elements(D + "prop").Elements())
                .ToList();
            XElement? Prop(string name) => props.FirstOrDefault(p => p.Name == D + name);

            list.Add(new WebDavResource
            {
                Href = ((string?)response.Element(D + "href"))?.Trim() ?? string.Empty,
                IsCollection = Prop("resourcetype")?.Element(D + "collection") is not null,
                ContentLength = long.TryParse(Text(Prop("getcontentlength")), NumberStyles.Integer,
                    CultureInfo.InvariantCulture, out var len) ? len : null,
                ContentType = Text(Prop("getcontenttype")),
                ETag = Text(Prop("getetag")),
                LastModifiedUtc = ParseDate(Text(Prop("getlastmodified"))),
                CreationDateUtc = ParseDate(Text(Prop("creationdate"))),
            });
        }
        return list;
    }

    // "HTTP/1.1 200 OK" → 200. A propstat without a status line is taken as found.
    private static bool IsSuccess(string? status)
    {
        if (status is null) return true;
        var parts = status.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        return parts.Length > 1 && parts[1].StartsWith('2');
    }

    private static string? Text(XElement? e)
    {
        var s = e?.Value.Trim();
        return string.IsNullOrEmpty(s) ? null : s;
    }

    // getlastmodified is RFC 1123 ("Tue, 15 Nov 1994 12:45:26 GMT"), creationdate ISO 8601.
    private static DateTime? ParseDate(string? s)
        => s is not null && DateTimeOffset.TryParse(s, CultureInfo.InvariantCulture,
            DateTimeStyles.AssumeUniversal, out var d) ? d.UtcDateTime : null;
}
