using System.Text.Json;
using Foundation.Shell.Contracts.V1.Common;
using Foundation.Shell.Contracts.V1.Wire;

namespace Foundation.Shell.Transport;

/// <summary>Result returned from a subscription handler.</summary>
public sealed class SubscriptionResult
{
    /// <summary>The initial serialized snapshot value. Null on failure.</summary>
    public JsonElement? Result { get; init; }

    /// <summary>The structured error. Null on success.</summary>
    public Error? Error { get; init; }

    /// <summary>Creates a successful result with an initial value.</summary>
    public static SubscriptionResult Ok<T>(T value) =>
        new() { Result = JsonSerializer.SerializeToElement(value, WireJson.Default) };

    /// <summary>Creates a failure result.</summary>
    public static SubscriptionResult Fail(string code, string message) =>
        new() { Error = new Error(code, message, null) };
}
