using System.Text.Json;

namespace Foundation.Shell.Transport;

/// <summary>Shared JSON serialization options for wire messages.</summary>
public static class WireJson
{
    /// <summary>
    /// Default options: camelCase naming policy, no indentation.
    /// </summary>
    public static readonly JsonSerializerOptions Default = new(JsonSerializerDefaults.Web)
    {
        WriteIndented = false
    };
}
