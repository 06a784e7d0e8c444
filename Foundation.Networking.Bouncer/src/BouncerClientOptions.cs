/*
 * Holds the settings read by BouncerClient and AddBouncerClient.
 */
namespace Foundation.Networking.Bouncer;

public class BouncerClientOptions
{
    public string BaseUrl { get; set; }
    public string ApiKey { get; set; }
    public int TimeoutSeconds { get; set; } = 10;
}
