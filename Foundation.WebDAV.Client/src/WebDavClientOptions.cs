/*
 * Holds settings for WebDavClient. Validate requires a non-null, absolute BaseAddress, and leaving
 * InnerHandler null lets the client create and dispose its own handler.
 */
namespace Foundation.WebDAV.Client;

public class WebDavClientOptions
{
    public Uri BaseAddress { get; set; } = null!;
    public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(100);
    public string UserAgent { get; set; } = "Foundation.WebDAV.Client/1.0";
    public System.Net.Http.HttpMessageHandler? InnerHandler { get; set; }

    public void Validate()
    {
        if (BaseAddress is null) throw new InvalidOperationException("BaseAddress is required.");
        if (!BaseAddress.IsAbsoluteUri) throw new InvalidOperationException("BaseAddress must be absolute.");
    }
}
