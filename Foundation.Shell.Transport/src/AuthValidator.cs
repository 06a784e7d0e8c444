namespace Foundation.Shell.Transport;

/// <summary>
/// Server-side token validator. Returns true when the provided token grants Trusted access.
/// </summary>
public delegate bool AuthValidator(string token);
