using System.Text.Json;

namespace Foundation.Shell.Transport;

/// <summary>Passed to request handlers. Carries session identity and the raw payload.</summary>
public sealed class RequestContext
{
    /// <summary>Identifier for this session connection.</summary>
    public required string SessionId { get; init; }

    /// <summary>The client name declared in the session handshake.</summary>
    public required string ClientName { get; init; }

    /// <summary>The operation name for this request.</summary>
    public required string Op { get; init; }

    /// <summary>Raw JSON payload element.</summary>
    public required JsonElement Payload { get; init; }

    /// <summary>Deserializes the payload to the specified type.</summary>
    public T? DeserializePayload<T>()
    {
        try
        {
            // GetRawText re-reads the element as text, so the element's backing document must
            // still be alive here.
            return JsonSerializer.Deserialize<T>(Payload.GetRawText(), WireJson.Default);
        }
        catch (JsonException ex)
        {
            // Malformed payloads surface as an invalidArgument TransportException rather than a
            // raw JsonException, keeping the error code structured for the caller.
            throw new TransportException("invalidArgument", $"Failed to deserialize payload as {typeof(T).Name}: {ex.Message}", ex);
        }
    }
}
