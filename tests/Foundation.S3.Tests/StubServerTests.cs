using System.Net;
using System.Net.Sockets;
using System.Text;
using Foundation.S3.Models;
using Xunit;

namespace Foundation.S3.Tests;

/// <summary>
/// Calls s3rver 3.7.1 does not serve (listing and aborting multipart uploads answer
/// NotImplemented/MethodNotAllowed there; If-Match and server faults are not produced), played by a
/// loopback stand-in that records what the client sent and answers as S3 does.
/// </summary>
public sealed class StubServerTests : IDisposable
{
    private readonly HttpListener _listener = new();
    private readonly List<string> _requests = new();
    private Func<HttpListenerRequest, HttpListenerResponse, string> _answer = (_, _) => "";
    private readonly string _endpoint;

    public StubServerTests()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        _endpoint = $"http://127.0.0.1:{port}";
        _listener.Prefixes.Add(_endpoint + "/");
        _listener.Start();
        _ = Task.Run(async () =>
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await _listener.GetContextAsync(); } catch { return; }
                await ctx.Request.InputStream.CopyToAsync(Stream.Null);
                lock (_requests) _requests.Add($"{ctx.Request.HttpMethod} {ctx.Request.RawUrl}");
                var body = Encoding.UTF8.GetBytes(_answer(ctx.Request, ctx.Response));
                ctx.Response.ContentLength64 = body.Length;
                if (ctx.Request.HttpMethod != "HEAD") await ctx.Response.OutputStream.WriteAsync(body);
                ctx.Response.Close();
            }
        });
    }

    public void Dispose() => _listener.Close();

    private S3Client Client(Action<S3ClientOptions>? configure = null)
    {
        var options = new S3ClientOptions { Endpoint = _endpoint, AccessKeyId = "AK", SecretAccessKey = "SK", RetryBaseDelay = TimeSpan.FromMilliseconds(1) };
        configure?.Invoke(options);
        return new S3Client(options);
    }

    private static string Error(HttpListenerResponse response, int status, string code)
    {
        response.StatusCode = status;
        return $"<Error><Code>{code}</Code><Message>m</Message></Error>";
    }

    [Fact]
    public async Task MultipartUploads_ListAndAbort()
    {
        _answer = (req, resp) =>
        {
            if (req.HttpMethod == "DELETE") { resp.StatusCode = 204; return ""; }
            return """
                <ListMultipartUploadsResult xmlns="http://s3.amazonaws.com/doc/2006-03-01/">
                  <IsTruncated>true</IsTruncated><NextKeyMarker>p/k2</NextKeyMarker><NextUploadIdMarker>u2</NextUploadIdMarker>
                  <Upload><Key>p/k 1</Key><UploadId>u1</UploadId><Initiated>2024-01-15T09:30:00.000Z</Initiated></Upload>
                  <Upload><Key>p/k2</Key><UploadId>u2</UploadId><Initiated>2024-01-16T09:30:00.000Z</Initiated></Upload>
                </ListMultipartUploadsResult>
                """;
        };
        using var s3 = Client();

        var page = await s3.ListMultipartUploadsAsync("bkt", "p/", "p/k0", "u0");
        await s3.AbortMultipartUploadAsync("bkt", page.Uploads[0].Key, page.Uploads[0].UploadId);

        Assert.True(page.IsTruncated);
        Assert.Equal(("p/k2", "u2"), (page.NextKeyMarker, page.NextUploadIdMarker));
        Assert.Equal(new DateTime(2024, 1, 15, 9, 30, 0, DateTimeKind.Utc), page.Uploads[0].InitiatedUtc);
        Assert.Equal(new[] { "GET /bkt/?uploads&prefix=p%2F&key-marker=p%2Fk0&upload-id-marker=u0", "DELETE /bkt/p/k%201?uploadId=u1" }, _requests);
    }

    [Fact]
    public async Task UploadStreamMultipart_FailedPart_AbortsTheUpload()
    {
        _answer = (req, resp) => (req.HttpMethod, req.Url!.Query) switch
        {
            ("POST", "?uploads") => "<InitiateMultipartUploadResult><Bucket>bkt</Bucket><Key>k</Key><UploadId>u9</UploadId></InitiateMultipartUploadResult>",
            ("PUT", _) => Error(resp, 400, "InvalidPart"),
            _ => "",
        };
        using var s3 = Client();

        var ex = await Assert.ThrowsAsync<S3Exception>(() => s3.UploadStreamMultipartAsync("bkt", "k", new MemoryStream(new byte[10]), partSize: 4));

        Assert.Equal("InvalidPart", ex.Code);
        Assert.Equal("DELETE /bkt/k?uploadId=u9", _requests.Last());
    }

    [Fact]
    public async Task ServerFaults_AreRetriedOnlyWhileAttemptsRemain()
    {
        int calls = 0;
        _answer = (_, resp) => ++calls == 1 ? Error(resp, 503, "SlowDown") : "";

        using (var retrying = Client(o => o.MaxRetries = 1))
            await retrying.DeleteObjectAsync("bkt", "k");
        Assert.Equal(2, calls);

        calls = 0;
        using var single = Client(o => o.MaxRetries = 0);
        var ex = await Assert.ThrowsAsync<S3Exception>(() => single.DeleteObjectAsync("bkt", "k"));
        Assert.Equal((HttpStatusCode.ServiceUnavailable, "SlowDown", 1), (ex.StatusCode, ex.Code, calls));
    }

    [Fact]
    public async Task GetObject_IfMatchMismatch_ThrowsPreconditionFailed()
    {
        string? sent = null;
        _answer = (req, resp) => { sent = req.Headers["If-Match"]; return Error(resp, 412, "PreconditionFailed"); };
        using var s3 = Client();

        var ex = await Assert.ThrowsAsync<S3PreconditionFailedException>(() => s3.GetObjectAsync("bkt", "k", 0, 9, "abc", null, default));

        Assert.Equal("\"abc\"", sent);
        Assert.Equal("abc", ex.ExpectedEtag);
    }

    [Fact]
    public async Task GetObjectBytes_RejectsOversizeAndCorruptBodies()
    {
        _answer = (_, resp) => { resp.AddHeader("ETag", "\"00000000000000000000000000000000\""); return "abc"; };

        using (var small = Client(o => o.MaxInMemoryObjectBytes = 2))
            Assert.Equal(3, (await Assert.ThrowsAsync<S3ObjectTooLargeException>(() => small.GetObjectBytesAsync("bkt", "k"))).ObjectBytes);

        using var s3 = Client();
        var ex = await Assert.ThrowsAsync<S3IntegrityException>(() => s3.GetObjectBytesAsync("bkt", "k"));
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", ex.ActualMd5);
    }
}
