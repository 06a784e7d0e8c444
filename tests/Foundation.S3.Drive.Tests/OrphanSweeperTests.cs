/*
 * Checks MultipartOrphanSweeper against an HttpListener on loopback that answers list and abort
 * requests with fixed XML and records each request line. The listing comes in two pages. The first
 * holds an old upload u1 on p/a and a fresh u2 on p/b, and it is truncated with markers. The
 * second, requested with key-marker, holds an old u3, and aborting u1 answers 403. The expected
 * sequence shows that only old uploads are aborted, the markers are followed and the sweep
 * continues past the failed abort. Read-only mounts and a zero age limit send nothing.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using Foundation.S3.Drive.WriteBack;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Foundation.S3.Drive.Tests;

/// <summary>
/// s3rver 3.7.1 cannot list or abort multipart uploads, so the sweeper runs against a loopback
/// stand-in that answers as S3 does and records what it was sent.
/// </summary>
public sealed class OrphanSweeperTests : IDisposable
{
    private readonly HttpListener _listener = new();
    private readonly List<string> _requests = new();
    private readonly string _endpoint;

    public OrphanSweeperTests()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        _endpoint = $"http://127.0.0.1:{port}";
        _listener.Prefixes.Add(_endpoint + "/");
        _listener.Start();
        // The background loop serves one request at a time; GetContextAsync throws once the
        // listener is closed, and that ends the loop.
        _ = Task.Run(async () =>
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await _listener.GetContextAsync(); } catch { return; }
                // The list is written from the loop task, hence the lock.
                lock (_requests) _requests.Add($"{ctx.Request.HttpMethod} {ctx.Request.RawUrl}");
                var body = Encoding.UTF8.GetBytes(Answer(ctx.Request, ctx.Response));
                ctx.Response.ContentLength64 = body.Length;
                await ctx.Response.OutputStream.WriteAsync(body);
                ctx.Response.Close();
            }
        });
    }

    public void Dispose() => _listener.Close();

    /// <summary>
    /// Initiated is written as a UTC timestamp with milliseconds and a Z suffix.
    /// </summary>
    private static string Upload(string key, string id, DateTime initiated) =>
        $"<Upload><Key>{key}</Key><UploadId>{id}</UploadId><Initiated>{initiated:yyyy-MM-ddTHH:mm:ss.fff}Z</Initiated></Upload>";

    // Two pages of uploads; aborting u1 is refused.
    private static string Answer(HttpListenerRequest req, HttpListenerResponse resp)
    {
        // Two days old, so old uploads pass any age limit shorter than that.
        var old = DateTime.UtcNow.AddDays(-2);
        if (req.HttpMethod == "DELETE")
        {
            if (req.Url!.Query.Contains("u1")) { resp.StatusCode = 403; return "<Error><Code>AccessDenied</Code><Message>m</Message></Error>"; }
            resp.StatusCode = 204;
            return "";
        }
        // A key-marker in the query marks the request for the second page.
        bool second = req.Url!.Query.Contains("key-marker");
        return "<ListMultipartUploadsResult xmlns=\"http://s3.amazonaws.com/doc/2006-03-01/\">"
            + (second
                ? "<IsTruncated>false</IsTruncated>" + Upload("p/c", "u3", old)
                : "<IsTruncated>true</IsTruncated><NextKeyMarker>p/b</NextKeyMarker><NextUploadIdMarker>u2</NextUploadIdMarker>"
                  + Upload("p/a", "u1", old) + Upload("p/b", "u2", DateTime.UtcNow))
            + "</ListMultipartUploadsResult>";
    }

    private async Task Sweep(Action<S3DriveOptions>? configure = null)
    {
        var options = new S3DriveOptions { Bucket = "bkt", RootPrefix = "p/" };
        configure?.Invoke(options);
        // With no retries, each request appears once in the recorded log.
        using var s3 = new S3Client(new S3ClientOptions { Endpoint = _endpoint, AccessKeyId = "AK", SecretAccessKey = "SK", MaxRetries = 0 });
        using var sweeper = new MultipartOrphanSweeper(options, s3, NullLogger<MultipartOrphanSweeper>.Instance);
        await sweeper.StartAsync(CancellationToken.None);
        // ExecuteTask is awaited so that the whole sweep has finished before the log is checked.
        await sweeper.ExecuteTask!;
    }

    [Fact]
    public async Task Sweep_AbortsOnlyOldUploads_OnEveryPage_PastAFailedAbort()
    {
        // u2 is recent and is not aborted; the 403 on u1 does not stop the second page.
        await Sweep();

        Assert.Equal(new[]
        {
            "GET /bkt/?uploads&prefix=p%2F",
            "DELETE /bkt/p/a?uploadId=u1",
            "GET /bkt/?uploads&prefix=p%2F&key-marker=p%2Fb&upload-id-marker=u2",
            "DELETE /bkt/p/c?uploadId=u3",
        }, _requests);
    }

    [Fact]
    public async Task Sweep_DoesNothing_OnReadOnlyMountsOrWithoutAnAgeLimit()
    {
        await Sweep(o => o.ReadOnly = true);
        await Sweep(o => o.AbortOrphanedUploadsOlderThan = TimeSpan.Zero);

        Assert.Empty(_requests);
    }
}
