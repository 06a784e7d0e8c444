using System.Text.Json;

namespace Foundation.Shell.Contracts.V1.Common;

/// <summary>Structured error with a code, a message and optional details.</summary>
public record Error(string Code, string Message, JsonElement? Details);
