using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Foundation.S3.Drive.CloudFiles;

/// <summary>
/// Sync-root registration + disconnect bundled into one IHostedService
/// per drive.
///
/// Startup:
///   1. <see cref="S3CloudFilesRegistration.EnsureRegisteredAsync"/>
///      makes sure the sync root is registered.
///   2. <see cref="S3CloudFilesProvider.Connect"/> wires the mount point
///      to our callback table.
///
/// Shutdown:
///   1. <see cref="S3CloudFilesProvider.Disconnect"/>
///
/// We intentionally DO NOT unregister the sync root on shutdown; it
/// stays registered for the next launch.
/// </summary>
public sealed class S3CloudFilesHost : IHostedService
{
    private readonly S3DriveOptions _opts;
    private readonly S3CloudFilesProvider _provider;
    private readonly ILogger<S3CloudFilesHost>? _log;

    public S3CloudFilesHost(
        S3DriveOptions opts,
        S3CloudFilesProvider provider,
        ILogger<S3CloudFilesHost> log)
    {
        _opts = opts     ?? throw new ArgumentNullException(nameof(opts));
        _provider = provider ?? throw new ArgumentNullException(nameof(provider));
        _log = log;
    }

    public async Task StartAsync(CancellationToken ct)
    {
        // Registration must finish before Connect, since Connect binds to the registered sync
        // root.
        await S3CloudFilesRegistration.EnsureRegisteredAsync(_opts, _log).ConfigureAwait(false);
        _provider.Connect();
        _log?.LogInformation("S3CloudFilesHost started at {Path}.", _opts.SyncRootPath);
    }

    public Task StopAsync(CancellationToken ct)
    {
        // Swallow errors: the host is tearing down and we don't want
        // a failing disconnect to abort the whole shutdown sequence.
        try
        {
            // No unregister here: the sync root stays registered across launches.
            _provider.Disconnect();
            _log?.LogInformation(
                "S3CloudFilesHost stopped (sync root left registered for next launch).");
        }
        catch (Exception ex)
        {
            // Only type and message are logged, and the returned task always completes
            // successfully.
            _log?.LogWarning(
                "S3CloudFilesHost.StopAsync: Disconnect threw: {Type}: {Msg}",
                ex.GetType().Name, ex.Message);
        }
        return Task.CompletedTask;
    }
}
