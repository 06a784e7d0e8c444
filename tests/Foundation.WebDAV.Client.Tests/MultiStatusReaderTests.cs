/*
 * Checks that MultiStatusReader turns a DAV: multistatus body into one WebDavResource per response
 * element, in document order. It keeps properties only from propstats whose status is 200 and
 * merges them when they are split over several such propstats. Read feeds the XML to the reader as
 * a stream.
 */
using System.Text;
using Foundation.WebDAV.Protocol;
using Xunit;

namespace Foundation.WebDAV.Client.Tests;

public class MultiStatusReaderTests
{
    /// <summary>
    /// Encodes with UTF-8 so the bytes agree with the encoding that the test body's XML declaration
    /// names.
    /// </summary>
    private static Task<IReadOnlyList<WebDavResource>> Read(string xml)
        => MultiStatusReader.ReadAsync(new MemoryStream(Encoding.UTF8.GetBytes(xml)));

    [Fact]
    public async Task SeveralPropstats_TakeOnlySuccessfulOnes()
    {
        // Another prefix for DAV:, a 404 propstat naming the properties the server lacks, and the
        // found ones split over two 200 propstats.
        var list = await Read("""
            <?xml version="1.0" encoding="utf-8"?>
            <a:multistatus xmlns:a="DAV:">
              <a:response>
                <a:href> /dav/docs/ </a:href>
                <a:propstat>
                  <a:prop><a:resourcetype><a:collection/></a:resourcetype></a:prop>
                  <a:status>HTTP/1.1 200 OK</a:status>
                </a:propstat>
                <a:propstat>
                  <a:prop><a:getcontentlength/><a:getetag/><a:getlastmodified/></a:prop>
                  <a:status>HTTP/1.1 404 Not Found</a:status>
                </a:propstat>
              </a:response>
              <a:response>
                <a:href>/dav/docs/r%C3%A9sum%C3%A9.pdf</a:href>
                <a:propstat>
                  <a:prop><a:getcontentlength>999</a:getcontentlength></a:prop>
                  <a:status>HTTP/1.1 403 Forbidden</a:status>
                </a:propstat>
                <a:propstat>
                  <a:prop>
                    <a:resourcetype/>
                    <a:getcontentlength>1234</a:getcontentlength>
                    <a:getcontenttype>application/pdf</a:getcontenttype>
                  </a:prop>
                  <a:status>HTTP/1.1 200 OK</a:status>
                </a:propstat>
                <a:propstat>
                  <a:prop>
                    <a:getetag>"abc"</a:getetag>
                    <a:getlastmodified>Tue, 15 Nov 1994 12:45:26 GMT</a:getlastmodified>
                    <a:creationdate>1994-11-15T10:00:00+02:00</a:creationdate>
                  </a:prop>
                  <a:status>HTTP/1.1 200 OK</a:status>
                </a:propstat>
              </a:response>
            </a:multistatus>
            """);

        // Two response elements give two resources, in the order they appear.
        Assert.Equal(2, list.Count);

        var dir = list[0];
        // The href text has spaces around it in the body, and the expected value shows they are
        // trimmed.
        Assert.Equal("/dav/docs/", dir.Href);
        Assert.True(dir.IsCollection);
        // These three were named only in the 404 propstat, so they stay null rather than becoming
        // empty or zero.
        Assert.Null(dir.ContentLength);
        Assert.Null(dir.ETag);
        Assert.Null(dir.LastModifiedUtc);

        var file = list[1];
        Assert.Equal("/dav/docs/r%C3%A9sum%C3%A9.pdf", file.Href);
        Assert.False(file.IsCollection);
        // 1234 comes from the 200 propstat; the 999 in the 403 propstat is ignored.
        Assert.Equal(1234, file.ContentLength);
        Assert.Equal("application/pdf", file.ContentType);
        Assert.Equal("\"abc\"", file.ETag);
        Assert.Equal(new DateTime(1994, 11, 15, 12, 45, 26, DateTimeKind.Utc), file.LastModifiedUtc);
        // DateTime equality ignores Kind, so the previous assertion alone would also pass for an
        // Unspecified value.
        Assert.Equal(DateTimeKind.Utc, file.LastModifiedUtc!.Value.Kind);
        // 10:00 at +02:00 converts to 08:00 UTC.
        Assert.Equal(new DateTime(1994, 11, 15, 8, 0, 0, DateTimeKind.Utc), file.CreationDateUtc);
    }
}
