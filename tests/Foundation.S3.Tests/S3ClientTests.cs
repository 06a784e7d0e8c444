using System.Net;
using System.Text;
using Foundation.S3.Auth;
using Foundation.S3.Models;
using Xunit;

namespace Foundation.S3.Tests;

/// <summary>
/// Runs the client against the loopback s3rver (TEST_S3_ENDPOINT); each test gets its own bucket,
/// created with a plain request signed by the part's own signer.
/// </summary>
public sealed class S3ClientTests : IDisposable
{
    private static readonly string Endpoint = Env("TEST_S3_ENDPOINT", "http://127.0.0.1:4568");
    private static readonly string AccessKey = Env("TEST_S3_ACCESS_KEY", "S3RVER");
    private static readonly string SecretKey = Env("TEST_S3_SECRET_KEY", "S3RVER");

    private readonly string _bucket = "t" + Guid.NewGuid().ToString("N");
    private readonly S3Client _s3;

    public S3ClientTests()
    {
        _s3 = new S3Client(Options());
        using var http = new HttpClient();
        var create = new HttpRequestMessage(HttpMethod.Put, $"{Endpoint.TrimEnd('/')}/{_bucket}");
        SigV4Signer.SignAsync(create, AccessKey, SecretKey, "us-east-1", "s3", DateTime.UtcNow).GetAwaiter().GetResult();
        http.Send(create).EnsureSuccessStatusCode();
    }

    public void Dispose() => _s3.Dispose();

    private static string Env(string name, string fallback) => Environment.GetEnvironmentVariable(name) is { Length: > 0 } v ? v : fallback;

    private static S3ClientOptions Options(string? accessKey = null) => new()
    {
        Endpoint = Endpoint,
        AccessKeyId = accessKey ?? AccessKey,
        SecretAccessKey = SecretKey,
    };

    private static byte[] Bytes(string s) => Encoding.UTF8.GetBytes(s);

    [Fact]
    public async Task PutHeadGetDelete_RoundTrip()
    {
        var put = await _s3.PutObjectAsync(_bucket, "dir/hello world.txt", Bytes("hello world"), "text/plain",
            new Dictionary<string, string> { ["owner"] = "me" });

        var head = await _s3.HeadObjectAsync(_bucket, "dir/hello world.txt");
        Assert.True(head.Exists);
        Assert.Equal(11, head.ContentLength);
        Assert.Equal("text/plain", head.ContentType);
        Assert.Equal(put.ETag, head.ETag);
        Assert.Equal("me", head.UserMetadata["owner"]);
        Assert.Equal("hello world", Encoding.UTF8.GetString(await _s3.GetObjectBytesAsync(_bucket, "dir/hello world.txt")));

        await _s3.DeleteObjectAsync(_bucket, "dir/hello world.txt");
        Assert.False((await _s3.HeadObjectAsync(_bucket, "dir/hello world.txt")).Exists);
    }

    [Fact]
    public async Task GetObject_Ranges()
    {
        await _s3.PutObjectAsync(_bucket, "r", Bytes("0123456789"));

        async Task<string> Read(long start, long? end)
        {
            using var resp = await _s3.GetObjectAsync(_bucket, "r", start, end);
            return await new StreamReader(resp.Body!).ReadToEndAsync();
        }
        Assert.Equal("2345", await Read(2, 5));
        Assert.Equal("789", await Read(7, null));
        var ex = await Assert.ThrowsAsync<S3Exception>(() => Read(20, 30));
        Assert.Equal(HttpStatusCode.RequestedRangeNotSatisfiable, ex.StatusCode);
    }

    [Fact]
    public async Task CopyObject_CopiesBodyAndMetadata()
    {
        var put = await _s3.PutObjectAsync(_bucket, "src/a b.txt", Bytes("copy me"), "text/plain", new Dictionary<string, string> { ["k"] = "v" });

        var copy = await _s3.CopyObjectAsync(_bucket, "src/a b.txt", _bucket, "dst/c.txt");

        Assert.Equal(put.ETag!.Trim('"'), copy.ETag);
        Assert.Equal("copy me", Encoding.UTF8.GetString(await _s3.GetObjectBytesAsync(_bucket, "dst/c.txt")));
        Assert.Equal("v", (await _s3.HeadObjectAsync(_bucket, "dst/c.txt")).UserMetadata["k"]);
    }

    [Fact]
    public async Task ListObjectsV2_PrefixDelimiterAndPaging()
    {
        foreach (var key in new[] { "a/1", "a/2", "a/3", "b/1", "top" })
            await _s3.PutObjectAsync(_bucket, key, Bytes(key));

        var first = await _s3.ListObjectsV2Async(_bucket, prefix: "a/", maxKeys: 2);
        Assert.True(first.IsTruncated);
        var second = await _s3.ListObjectsV2Async(_bucket, prefix: "a/", maxKeys: 2, continuationToken: first.NextContinuationToken);
        Assert.False(second.IsTruncated);
        Assert.Equal(new[] { "a/1", "a/2", "a/3" }, first.Contents.Concat(second.Contents).Select(o => o.Key));
        Assert.Equal(3, second.Contents[0].Size);

        var root = await _s3.ListObjectsV2Async(_bucket, delimiter: "/");
        Assert.Equal(new[] { "a/", "b/" }, root.CommonPrefixes);
        Assert.Equal("top", Assert.Single(root.Contents).Key);
    }

    [Fact]
    public async Task UploadStreamMultipart_StreamLargerThanOnePart()
    {
        var data = new byte[5 * 1024 * 1024 + 1234];
        new Random(7).NextBytes(data);

        var result = await _s3.UploadStreamMultipartAsync(_bucket, "big.bin", new MemoryStream(data), "application/octet-stream", 5 * 1024 * 1024);

        Assert.False(string.IsNullOrEmpty(result.ETag));
        Assert.Equal(data, await _s3.GetObjectBytesAsync(_bucket, "big.bin"));
    }

    [Theory]
    [InlineData(1024)] // single streamed PUT
    [InlineData(4)]    // above the threshold: multipart in parts of 3 bytes
    public async Task PutObject_Stream_SendsFromCurrentPosition(long threshold)
    {
        var options = Options();
        options.MultipartThreshold = threshold;
        options.MultipartPartSize = 3;
        using var s3 = new S3Client(options);
        var stream = new MemoryStream(Bytes("xxpayload"));
        stream.Position = 2;

        var put = await s3.PutObjectAsync(_bucket, "s", stream, contentType: null, userMetadata: null);

        Assert.False(string.IsNullOrEmpty(put.ETag));
        Assert.Equal("payload", Encoding.UTF8.GetString(await s3.GetObjectBytesAsync(_bucket, "s")));
    }

    [Fact]
    public async Task Errors_SurfaceAsS3Exception()
    {
        var missing = await Assert.ThrowsAsync<S3Exception>(() => _s3.GetObjectBytesAsync(_bucket, "nope"));
        Assert.Equal(HttpStatusCode.NotFound, missing.StatusCode);
        Assert.Equal("NoSuchKey", missing.Code);

        using var bad = new S3Client(Options(accessKey: "NOT-A-KEY"));
        var denied = await Assert.ThrowsAsync<S3Exception>(() => bad.ListObjectsV2Async(_bucket));
        Assert.Equal(HttpStatusCode.Forbidden, denied.StatusCode);
        Assert.Equal("InvalidAccessKeyId", denied.Code);
    }
}
