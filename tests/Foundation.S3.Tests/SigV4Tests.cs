using Foundation.S3.Auth;
using Foundation.S3.SigV4;
using Xunit;

namespace Foundation.S3.Tests;

/// <summary>Signatures checked against the examples published with the public SigV4 algorithm.</summary>
public class SigV4Tests
{
    private const string AccessKey = "AKIAIOSFODNN7EXAMPLE";
    private const string Secret = "wJalrXUtnFEMI/K7MDENG/bPxRfiCYEXAMPLEKEY";

    [Theory]
    [InlineData("https://examplebucket.s3.amazonaws.com/?lifecycle", "fea454ca298b7da1c68078a5d1bdbfbbe0d65c699e0f91ac7a200a0136783543")]
    [InlineData("https://examplebucket.s3.amazonaws.com/?max-keys=2&prefix=J", "34b48302e7b5fa45bde8084f4b7868a86f0a534bc59db6670ed5711ef69dc6f7")]
    public async Task SignAsync_MatchesPublishedS3Examples(string url, string signature)
    {
        var request = new HttpRequestMessage(HttpMethod.Get, url);
        await SigV4Signer.SignAsync(request, AccessKey, Secret, "us-east-1", "s3", new DateTime(2013, 5, 24, 0, 0, 0, DateTimeKind.Utc));

        Assert.Equal(
            $"AWS4-HMAC-SHA256 Credential={AccessKey}/20130524/us-east-1/s3/aws4_request, SignedHeaders=host;x-amz-content-sha256;x-amz-date, Signature={signature}",
            request.Headers.GetValues("Authorization").Single());
        Assert.Equal("e3b0c44298fc1c149afbf4c8996fb92427ae41e4649b934ca495991b7852b855", request.Headers.GetValues("x-amz-content-sha256").Single());
        Assert.Equal("20130524T000000Z", request.Headers.GetValues("x-amz-date").Single());
    }

    [Fact]
    public void DeriveSigningKey_MatchesPublishedExample()
    {
        var key = SigV4Primitives.DeriveSigningKey("wJalrXUtnFEMI/K7MDENG+bPxRfiCYEXAMPLEKEY", "20120215", "us-east-1", "iam");
        Assert.Equal("f4780e2d9f65fa895f9c67b32ce1baf0b0d8a43505a000a1a9e090d414db404d", Convert.ToHexStringLower(key));
    }

    [Theory]
    [InlineData("a b/c~-_.", false, "a%20b/c~-_.")]
    [InlineData("a/b+c=", true, "a%2Fb%2Bc%3D")]
    [InlineData("é*", false, "%C3%A9%2A")]
    public void UriEncode_KeepsOnlyUnreservedCharacters(string input, bool encodeSlash, string expected)
        => Assert.Equal(expected, SigV4Primitives.UriEncode(input, encodeSlash));

    [Theory]
    [InlineData("?uploads&prefix=J&max-keys=2", "max-keys=2&prefix=J&uploads=")]
    [InlineData("?b=2&a=x%2Fy&a=%7E", "a=x%2Fy&a=~&b=2")]
    [InlineData("", "")]
    public void CanonicalizeQuery_SortsAndReencodes(string query, string expected)
        => Assert.Equal(expected, SigV4Primitives.CanonicalizeQuery(query, null));

    [Fact]
    public async Task SignAsync_SignsEveryAmzHeaderWithCollapsedValue()
    {
        var request = new HttpRequestMessage(HttpMethod.Put, "http://127.0.0.1:4568/b/k");
        request.Headers.TryAddWithoutValidation("x-amz-meta-Note", "  a   b ");
        await SigV4Signer.SignAsync(request, AccessKey, Secret, "us-east-1", "s3", DateTime.UtcNow);

        Assert.Contains("SignedHeaders=host;x-amz-content-sha256;x-amz-date;x-amz-meta-note,", request.Headers.GetValues("Authorization").Single());
        Assert.Equal("a b", SigV4Primitives.CollapseWhitespace("  a \t  b ").Trim());
    }
}
