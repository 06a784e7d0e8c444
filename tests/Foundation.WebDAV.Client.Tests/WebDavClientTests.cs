/*
 * Drives WebDavClient against a live WebDAV server, with each test in a new run-<guid>/ folder.
 * The constructor uses a root client to create that folder, then builds a second client based at
 * the folder, so every test key is relative to it. Dispose deletes the folder through the root
 * client and then disposes both clients. Every request passes through BasicAuthHandler over a
 * SocketsHttpHandler.
 */
using System.Net;
using System.Text;
using Foundation.WebDAV.Client;
using Foundation.WebDAV.Client.Auth;
using Foundation.WebDAV.Protocol;
using Xunit;

namespace Foundation.WebDAV.Client.Tests;

/// <summary>
/// Runs the client against the loopback webdav-server (scripts/servers/webdav.js), each test class
/// instance inside its own fresh sub-folder of TEST_WEBDAV_URL.
/// </summary>
public sealed class WebDavClientTests : IDisposable
{
    private static readonly string Url = Env("TEST_WEBDAV_URL", "http://127.0.0.1:1900/");
    private static readonly string User = Env("TEST_WEBDAV_USER", "tester");
    private static readonly string Password = Env("TEST_WEBDAV_PASSWORD", "secret");

    /// <summary>
    /// The trailing slash matters: Uri resolution keeps the base's last segment only when it ends
    /// in '/', so without it keys would resolve beside the folder rather than inside it.
    /// </summary>
    private readonly string _folder = "run-" + Guid.NewGuid().ToString("N") + "/";
    private readonly WebDavClient _root;
    private readonly WebDavClient _dav;

    public WebDavClientTests()
    {
        _root = Create(new Uri(Url), Password);
        // A constructor cannot await, so it blocks; the folder must exist before any test writes
        // into it.
        _root.CreateCollectionAsync(_folder).GetAwaiter().GetResult();
        _dav = Create(new Uri(new Uri(Url), _folder), Password);
    }

    public void Dispose()
    {
        // A failed delete is swallowed so that both clients are still disposed.
        try { _root.DeleteAsync(_folder).GetAwaiter().GetResult(); } catch { }
        _dav.Dispose();
        _root.Dispose();
    }

    /// <summary>
    /// An empty value counts as unset and gives the fallback.
    /// </summary>
    private static string Env(string name, string fallback)
        => Environment.GetEnvironmentVariable(name) is { Length: > 0 } v ? v : fallback;

    /// <summary>
    /// The password is a parameter so that a test can build a client with wrong credentials for the
    /// same user.
    /// </summary>
    private static WebDavClient Create(Uri baseAddress, string password) => new(new WebDavClientOptions
    {
        BaseAddress = baseAddress,
        InnerHandler = new BasicAuthHandler(User, password) { InnerHandler = new SocketsHttpHandler() },
    });

    /// <summary>
    /// Passes text.Length as the content length; callers pass ASCII text, where this equals the
    /// UTF-8 byte count.
    /// </summary>
    private Task<string?> PutText(string key, string text)
        => _dav.PutAsync(key, new MemoryStream(Encoding.UTF8.GetBytes(text)), text.Length, "text/plain");

    private async Task<string> GetText(string key)
    {
        using var resp = await _dav.GetAsync(key);
        return await resp.Content.ReadAsStringAsync();
    }

    [Fact]
    public async Task Stat_Depth0_DescribesFileAndFolder()
    {
        await PutText("a b.txt", "hello-world");

        var file = await _dav.StatAsync("a b.txt");
        Assert.NotNull(file);
        Assert.False(file!.IsCollection);
        // 11 is the length of "hello-world".
        Assert.Equal(11, file.ContentLength);
        Assert.StartsWith("text/plain", file.ContentType);
        Assert.False(string.IsNullOrEmpty(file.ETag));
        // The space in the key comes back as %20 in the href.
        Assert.EndsWith("/a%20b.txt", file.Href);
        Assert.InRange(file.LastModifiedUtc!.Value, DateTime.UtcNow.AddMinutes(-5), DateTime.UtcNow.AddMinutes(5));
        Assert.NotNull(file.CreationDateUtc);

        // An empty key stats the base folder itself.
        var folder = await _dav.StatAsync("");
        Assert.True(folder!.IsCollection);
        Assert.EndsWith(_folder, folder.Href);
    }

    [Fact]
    public async Task List_Depth1_GivesFolderAndDirectChildrenOnly()
    {
        await _dav.CreateCollectionAsync("sub");
        await PutText("sub/deep.txt", "x");
        await PutText("top.txt", "yy");

        var items = await _dav.ListAsync("");

        // Depth 1 gives the folder itself plus sub and top.txt, three in all; deep.txt is a
        // grandchild and is left out.
        Assert.Equal(3, items.Count);
        Assert.Contains(items, r => r.IsCollection && r.Href.TrimEnd('/').EndsWith("/sub"));
        Assert.Contains(items, r => !r.IsCollection && r.Href.EndsWith("/top.txt") && r.ContentLength == 2);
        Assert.DoesNotContain(items, r => r.Href.EndsWith("deep.txt"));
    }

    [Fact]
    public async Task Get_RangeWithIfMatch_ReturnsThatSlice()
    {
        await PutText("r.txt", "0123456789");
        var etag = (await _dav.StatAsync("r.txt"))!.ETag;

        // The range bounds are inclusive, so 2 to 4 of "0123456789" is "234"; the current ETag is
        // sent as If-Match, so the server answers 206.
        using var resp = await _dav.GetAsync("r.txt", 2, 4, etag);

        Assert.Equal(HttpStatusCode.PartialContent, resp.StatusCode);
        Assert.Equal("234", await resp.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task Put_Overwrites()
    {
        await PutText("p.txt", "first");
        await PutText("p.txt", "second");
        Assert.Equal("second", await GetText("p.txt"));
    }

    [Fact]
    public async Task MkCol_Copy_Move_Delete()
    {
        await _dav.CreateCollectionAsync("dir");
        Assert.True((await _dav.StatAsync("dir"))!.IsCollection);

        await PutText("dir/src.txt", "payload");
        await _dav.CopyAsync("dir/src.txt", "copy.txt");
        Assert.Equal("payload", await GetText("copy.txt"));
        Assert.Equal("payload", await GetText("dir/src.txt"));

        await _dav.MoveAsync("dir/src.txt", "moved.txt");
        Assert.Equal("payload", await GetText("moved.txt"));
        await Assert.ThrowsAsync<WebDavNotFoundException>(() => _dav.StatAsync("dir/src.txt"));

        await _dav.DeleteAsync("dir");
        await Assert.ThrowsAsync<WebDavNotFoundException>(() => _dav.ListAsync("dir"));
    }

    [Fact]
    public async Task WrongPassword_ThrowsUnauthorized()
    {
        using var bad = Create(new Uri(new Uri(Url), _folder), "wrong");
        // ThrowsAsync matches the exact type, so a 401 raises the base WebDavException, and its
        // message names the PROPFIND that StatAsync sends.
        var ex = await Assert.ThrowsAsync<WebDavException>(() => bad.StatAsync(""));
        Assert.Equal(HttpStatusCode.Unauthorized, ex.StatusCode);
        Assert.Contains("PROPFIND", ex.Message);
    }

    [Fact]
    public async Task Missing_ThrowsNotFound()
    {
        // A 404 on GetAsync raises the exception instead of returning the response.
        var get = await Assert.ThrowsAsync<WebDavNotFoundException>(() => _dav.GetAsync("nope.txt"));
        Assert.Equal(HttpStatusCode.NotFound, get.StatusCode);
        await Assert.ThrowsAsync<WebDavNotFoundException>(() => _dav.DeleteAsync("nope.txt"));
    }
}
