using System.Collections.Concurrent;

namespace Foundation.Shell.Engine;

/// <summary>
/// Vault for credentials - where the engine keeps the secrets behind a
/// mount's <c>CredentialId</c>, independent of any one mount. The engine
/// resolves <c>CredentialId</c>: at mount-add it stores the supplied secret
/// here and rewrites the persisted mount to reference the id (no plaintext
/// secret on disk); at reconstitution (boot) it looks the blob up and
/// hydrates the drive's runtime <c>CredentialKey</c>. A removed mount
/// deletes its credential. Implementations MUST be thread-safe: add / boot
/// / remove can race.
/// </summary>
/// <remarks>
/// Callers pass and receive plain (raw) blobs - implementations own whatever
/// at-rest protection they apply. The mount no longer
/// carries a "cleartext / xtea / none" mode; secret handling lives here.
/// </remarks>
public interface ICredentialVault
{
    /// <summary>
    /// A second Store under the same id replaces the earlier blob.
    /// </summary>
    void Store(string credentialId, byte[] blob);
    /// <returns>Null when the ID is unknown.</returns>
    byte[]? Retrieve(string credentialId);
    /// <returns>True if a credential existed and was removed.</returns>
    bool Delete(string credentialId);
}

/// <summary>
/// Canonical shape of a mount's secret blob by <c>CredentialKind</c>.
/// New auth mechanisms add their own kind + fields here without
/// touching the vault or its at-rest protection.
/// </summary>
public class CredentialBlob
{
    /// <summary>S3 access key + secret (<see cref="Kind"/> = <see cref="KindS3"/>).</summary>
    public const string KindS3 = "s3";
    /// <summary>WebDAV HTTP Basic credentials.</summary>
    public const string KindWebDavBasic = "webdav-basic";
    /// <summary>WebDAV bearer token.</summary>
    public const string KindWebDavBearer = "webdav-bearer";

    public string? Kind { get; set; }
    public string? AccessKey { get; set; }
    public string? SecretKey { get; set; }
    public string? Username { get; set; }
    public string? Password { get; set; }
    public string? Token { get; set; }
}

/// <summary>
/// In-memory credential vault for testing and non-persistent use. Secrets
/// are lost when the vault is dropped. The Windows-credential path uses
/// the Credential Manager instead.
/// </summary>
public sealed class InMemoryCredentialVault : ICredentialVault
{
    /// <summary>
    /// Concurrent map because add, boot and remove can call in from different threads at once.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> _store = new();

    public void Store(string credentialId, byte[] blob)
    {
        if (string.IsNullOrEmpty(credentialId))
            throw new ArgumentException("credentialId required.", nameof(credentialId));
        if (blob is null)
            throw new ArgumentNullException(nameof(blob));
        // Stores a copy, so the caller may clear or reuse its buffer afterwards without touching
        // the stored secret.
        _store[credentialId] = (byte[])blob.Clone();
    }

    public byte[]? Retrieve(string credentialId)
    {
        // Null or empty ids are treated as unknown rather than throwing, unlike Store.
        if (string.IsNullOrEmpty(credentialId)) return null;
        // Returns a copy, so a caller that zeroes the result leaves the stored blob intact.
        return _store.TryGetValue(credentialId, out var blob) ? (byte[])blob.Clone() : null;
    }

    public bool Delete(string credentialId)
    {
        if (string.IsNullOrEmpty(credentialId)) return false;
        // False both for an unknown id and for an empty one, so a repeated remove is harmless.
        return _store.TryRemove(credentialId, out _);
    }
}

/// <summary>
/// <see cref="ICredentialVault"/> factory. Returns the right implementation
/// for the OS the engine is hosted on / a plain in-memory vault otherwise.
/// </summary>
public static class CredentialVaults
{
    /// <summary>
    /// Default vault - hosts the OS secret store (Windows Credential Manager)
    /// so persisted credentials live per-user in the OS, never on disk as
    /// plaintext. Callers that explicitly want non-secret in-memory only
    /// instantiate <see cref="InMemoryCredentialVault"/> directly.
    /// </summary>
    public static ICredentialVault Default()
    {
        // Only Windows gets a persistent store; every other OS falls back to memory.
        if (OperatingSystem.IsWindows())
            return new Internal.WindowsCredentialVault();
        return new InMemoryCredentialVault();
    }
}
