using Microsoft.Extensions.Logging;
using Foundation.Shell.Contracts.V1.Common;
using Foundation.Shell.Contracts.V1.Mounts;

namespace Foundation.Shell.Engine;

// ── Mount factories ──────────────────────────────────────────────────────

/// <summary>
/// Default factory: S3 and WebDAV mount configs are wired to their mount
/// instances. Any other config kind throws
/// <see cref="InvalidOperationException"/>.
/// </summary>
public sealed class DefaultMountInstanceFactory : IMountInstanceFactory
{
    /// <summary>
    /// Handed to each S3 and WebDAV instance at creation, so every mount built here shares one
    /// logger factory.
    /// </summary>
    private readonly ILoggerFactory _loggerFactory;

    /// <summary>Initialise the factory.</summary>
    /// <param name="loggerFactory">Logger factory used by the per-mount adapters.</param>
    public DefaultMountInstanceFactory(ILoggerFactory loggerFactory)
    {
        // Fail at construction rather than on the first Create call, when a mount would be
        // half-built.
        _loggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory));
    }

    /// <inheritdoc />
    public IMountInstance Create(MountConfig config, CredentialBlob credentials) =>
        config switch
        {
            S3MountConfig s3 => new S3MountInstance(s3, credentials, _loggerFactory),
            WebDavMountConfig dav => new WebDavMountInstance(dav, credentials, _loggerFactory),
            _ => throw new InvalidOperationException(
                $"Unsupported MountConfig kind: {config.GetType().Name}"),
        };
}
