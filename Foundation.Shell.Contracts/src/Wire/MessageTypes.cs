namespace Foundation.Shell.Contracts.V1.Wire;

/// <summary>
/// Message kind strings: request, response or event.
/// </summary>
public static class MessageTypes
{
    public const string Request  = "request";
    public const string Response = "response";
    public const string Event    = "event";
}
