using System.Text.Json;
using Foundation.Shell.Contracts.V1.Common;
using Foundation.Shell.Contracts.V1.Wire;

namespace Foundation.Shell.Transport;

/// <summary>Result returned from a request handler.</summary>
public sealed class RequestResult
{
    /// <summary>The serialized result value. Null on failure.</summary>
    public JsonElement? Result { get; init; }

    /// <summary>The structured error. Null on success.</summary>
    public Error? Error { get; init; }

    /// <summary>Creates a successful result with a value.</summary>
    public static RequestResult Ok<T>(T value) =>
        new() { Result = JsonSerializer.SerializeToElement(value, WireJson.Default) };

    /// <summary>Creates a successful result with no value.</summary>
    public static RequestResult Ok() =>
        new() { Result = JsonSerializer.SerializeToElement<object?>(null, WireJson.Default) };

    /// <summary>Creates a failure result.</summary>
    public static RequestResult Fail(string code, string message) =>
        new() { Error = new Error(code, message, null) };

    /// <summary>Creates a failure result with details.</summary>
    public static RequestResult Fail(string code, string message, JsonElement details) =>
        new() { Error = new Error(code, message, details) };
}
