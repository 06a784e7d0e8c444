using Foundation;
using Xunit;

namespace Foundation.Tests;

public class LogScrubberTests
{
    [Theory]
    [InlineData("abcde", 2, "ab***de")]
    [InlineData("abcd", 2, "***")]
    [InlineData("abc", 0, "a***c")]
    [InlineData(null, 2, "")]
    public void Mask_hides_the_middle(string? value, int visible, string expected) =>
        Assert.Equal(expected, LogScrubber.Mask(value, visible));

    [Theory]
    [InlineData("user-files/123/photo.jpg", "**********/***/*****.jpg")]
    [InlineData("/a//.env/b.", "/*//****/**")]
    public void Key_keeps_slashes_and_extensions(string key, string expected) =>
        Assert.Equal(expected, LogScrubber.Key(key));

    [Theory]
    [InlineData("https://abc123.r2.cloudflarestorage.com", "https://***.cloudflarestorage.com")]
    [InlineData("http://127.0.0.1:9000/bucket", "http://***")]
    [InlineData("http://localhost:4568", "http://***")]
    [InlineData("not a url", "***")]
    public void Endpoint_keeps_scheme_and_root_domain(string url, string expected) =>
        Assert.Equal(expected, LogScrubber.Endpoint(url));

    [Fact]
    public void FriendlyName_hides_length() =>
        Assert.Equal(["*", "r***", "r***"], new[] { "r", "re", "reports-2024" }.Select(LogScrubber.FriendlyName));

    [Theory]
    [InlineData("GET /k?X-Amz-Credential=AKIAX%2F2024&X-Amz-Signature=00aa11bb22cc33dd44ee", "GET /k?X-Amz-Credential=***&X-Amz-Signature=***")]
    [InlineData("key AKIAIOSFODNN7EXAMPLE used", "key ***AWS-KEY-ID*** used")]
    [InlineData("secret-access-key: 'wJalrXUtnFEMI', region=eu", "secret-access-key: '***', region=eu")]
    [InlineData("x-api-key: s3cr3t; next", "x-api-key: ***; next")]
    [InlineData("Signature=abc", "Signature=abc")]
    public void ScrubSecrets_masks_known_shapes(string message, string expected) =>
        Assert.Equal(expected, LogScrubber.ScrubSecrets(message));
}
