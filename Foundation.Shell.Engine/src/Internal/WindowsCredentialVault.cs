using System.Runtime.Versioning;
using Meziantou.Framework.Win32;

namespace Foundation.Shell.Engine.Internal;

/// <summary>
/// <see cref="ICredentialVault"/> over the Windows Credential Manager: one generic credential per
/// <c>CredentialId</c> under the current user, the blob kept base64-encoded as its secret.
/// </summary>
[SupportedOSPlatform("windows")]
internal sealed class WindowsCredentialVault : ICredentialVault
{
    private const string TargetPrefix = "Foundation.Shell/";

    public void Store(string credentialId, byte[] blob)
    {
        if (string.IsNullOrEmpty(credentialId))
            throw new ArgumentException("credentialId required.", nameof(credentialId));
        ArgumentNullException.ThrowIfNull(blob);
        CredentialManager.WriteCredential(TargetPrefix + credentialId, credentialId,
            Convert.ToBase64String(blob), CredentialPersistence.LocalMachine);
    }

    public byte[]? Retrieve(string credentialId)
    {
        if (string.IsNullOrEmpty(credentialId)) return null;
        var cred = CredentialManager.ReadCredential(TargetPrefix + credentialId);
        return cred?.Password is { } secret ? Convert.FromBase64String(secret) : null;
    }

    public bool Delete(string credentialId)
    {
        if (string.IsNullOrEmpty(credentialId)) return false;
        return CredentialManager.TryDeleteCredential(TargetPrefix + credentialId);
    }
}
