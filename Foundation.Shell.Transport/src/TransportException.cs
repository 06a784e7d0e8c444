/*
 * Carries a string error code beside the message, so callers can tell protocol failures apart.
 */
namespace Foundation.Shell.Transport;

/// <summary>Thrown by transport implementations when a protocol-level error occurs.</summary>
public sealed class TransportException : Exception
{
    public string Code { get; }

    /// <summary>
    /// Without a code, the code defaults to "transport".
    /// </summary>
    public TransportException(string message) : base(message) => Code = "transport";

    public TransportException(string code, string message) : base(message) => Code = code;

    public TransportException(string code, string message, Exception? inner) : base(message, inner) => Code = code;
}
