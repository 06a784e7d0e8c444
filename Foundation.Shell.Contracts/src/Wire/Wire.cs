using System.Text.Json;
using Foundation.Shell.Contracts.V1.Common;

namespace Foundation.Shell.Contracts.V1.Wire;

// ===================================================================================
// request / response / event envelopes (section 2.4)
//
// every field is a JSON property in the frame. `payload` is left as JsonElement so
// the outer transport can carry any op without reaching into it.
// ===================================================================================

/// <summary>
/// Client-to-shell request envelope. Section 2.4.
/// </summary>
public record Request(
    string Type,                // const "request"
    string RequestId,
    string Op,
    JsonElement Payload);

/// <summary>
/// Shell-to-client response envelope. Exactly one of Result / Error is populated.
/// Section 2.4. For ops with no return value Result is null - that absence is
/// semantically load-bearing and must not be confused with an empty result object.
/// </summary>
public record Response(
    string Type,                // const "response"
    string RequestId,
    JsonElement? Result,
    Error? Error);

/// <summary>
/// Shell-to-client event envelope. Section 2.4.
/// </summary>
public record Event(
    string Type,                // const "event"
    string SubscriptionId,
    string EventType,
    JsonElement Payload);

// ===================================================================================
// session handshake (section 2.5)
// ===================================================================================

/// <summary>
/// First frame the client sends after the transport is up. Section 2.5.
/// </summary>
public record SessionHandshake(
    int[] SupportedProtocolVersions,
    string ClientName,
    string? ClientVersion,
    string AuthToken);

/// <summary>
/// Shell's acceptance of the handshake. Section 2.5.
/// </summary>
public record SessionAccepted(
    string SessionId,
    int ProtocolVersion,
    string EngineVersion,
    SessionLimits Limits);

/// <summary>
/// Session limits negotiated at handshake. Section 2.5.
/// </summary>
public record SessionLimits(
    int MaxConcurrentOperations,
    int MaxSubscriptions,
    int MaxFileHandleCount,
    int DefaultRequestTimeoutSeconds);

/// <summary>
/// Shell's rejection of the handshake. If auth fails it is paramount this is a
/// rejection frame and not a silent disconnect - a silent close leaves the client
/// unable to distinguish a bad token from a server crash. Section 2.5.
/// </summary>
public record SessionRejected(
    string Code,                // e.g. "auth_failed", "protocol_version_unsupported"
    string Message);
