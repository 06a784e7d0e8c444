/*
 * Mounts a WebDAV-backed drive through Dokan for the lifetime of a .NET generic host. StartAsync
 * validates the options, loads the native dokan2 library, creates the Dokan object and builds a
 * mounted instance that dispatches to the supplied operations. StopAsync removes the mount point
 * and then disposes the instance and the Dokan object. The two native-handle fields are set by
 * StartAsync and cleared by StopAsync or Dispose, so calling either of those before start, or
 * twice, does nothing. A nested adapter routes Dokan's own logging into the host's logger.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using DokanNet;
using Foundation.WebDAV.Drive;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Foundation.WebDAV.Drive
{
    public sealed class WebDavDokanHost : IHostedService, IDisposable
    {
        private readonly WebDavDriveOptions _opts;
        private readonly WebDavDokanOperations _ops;
        private readonly ILogger<WebDavDokanHost>? _log;

        /// <summary>
        /// Null before StartAsync and after StopAsync or Dispose; it stays set if Build throws, so
        /// a later StopAsync or Dispose still releases it.
        /// </summary>
        private Dokan? _dokan;
        /// <summary>
        /// Holds the mounted instance; disposing it ends the mount.
        /// </summary>
        private DokanNet.DokanInstance? _instance;

        public WebDavDokanHost(
            WebDavDriveOptions opts,
            WebDavDokanOperations ops,
            ILogger<WebDavDokanHost>? log)
        {
            // Options and operations are required, while the logger may be null.
            _opts = opts ?? throw new ArgumentNullException(nameof(opts));
            _ops = ops ?? throw new ArgumentNullException(nameof(ops));
            _log = log;
        }

        public Task StartAsync(CancellationToken ct)
        {
            _opts.Validate();

            // Dokan needs its own ILogger; wrap ours so diagnostics reach the host's logging.
            DokanNet.Logging.ILogger dokanLog = _log is null
                ? new DokanNet.Logging.NullLogger()
                : new MsExtToDokanLoggerAdapter(_log);

            // A Dokan whose constructor fails to load dokan2 is still finalized, and its finalizer
            // calls dokan2 again on the finalizer thread, which ends the process: the library is
            // loaded first, so a missing one throws here and no Dokan is built.
            NativeLibrary.Load("dokan2.dll", typeof(Dokan).Assembly, null);
            _dokan = new Dokan(dokanLog);

            var builder = new DokanInstanceBuilder(_dokan)
                .ConfigureLogger(() => dokanLog)
                .ConfigureOptions(o =>
                {
                    o.MountPoint = _opts.MountPoint;

                    // MountManager is always set; WriteProtection is added only for read-only
                    // mounts, so ReadOnly true gives MountManager | WriteProtection.
                    DokanOptions flags = DokanOptions.MountManager;
                    if (_opts.ReadOnly)
                        flags |= DokanOptions.WriteProtection;

                    o.Options = flags;
                });

            try
            {
                // Build returns an IDisposable DokanInstance that keeps dispatcher alive
                _instance = builder.Build(_ops);
            }
            catch (Exception ex)
            {
                // Any build failure is rethrown with the mount point in the message, and the
                // original exception is kept as the inner exception.
                throw new InvalidOperationException(
                    $"Dokan mount failed at {_opts.MountPoint}: {ex.Message}. " +
                    "Is the Dokan2 driver installed and is the drive letter free?", ex);
            }

            _log?.LogInformation("Mounted WebDAV {BaseUrl} at {Mount} via Dokan",
                _opts.BaseUrl, _opts.MountPoint);

            return Task.CompletedTask;
        }

        public Task StopAsync(CancellationToken ct)
        {
            try
            {
                // The mount point is removed before the instance is disposed, and this step is
                // skipped when no mount point is configured.
                if (_dokan != null && _opts.MountPoint != null)
                {
                    _dokan.RemoveMountPoint(_opts.MountPoint);
                }

            }
            catch
            {
                // Ignore unmount failures; the instance is disposed below
            }

            // Each release step has its own try, so a failure in one still lets the later ones
            // run.
            try
            {
                _instance?.Dispose();
            }
            catch { }

            try
            {
                _dokan?.Dispose();
            }
            catch { }

            // Clearing the fields makes any later StopAsync or Dispose call a no-op.
            _instance = null;
            _dokan = null;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Releases the same handles as StopAsync, but without calling RemoveMountPoint first.
        /// </summary>
        public void Dispose()
        {
            try
            {
                _instance?.Dispose();
            }
            catch { }

            try
            {
                _dokan?.Dispose();
            }
            catch { }

            _instance = null;
            _dokan = null;
        }

        // Adapter so the host can pass its ILogger into DokanNet Dokan (Info/Debug/Warn/...)
        private sealed class MsExtToDokanLoggerAdapter : DokanNet.Logging.ILogger
        {
            private readonly Microsoft.Extensions.Logging.ILogger _log;

            public MsExtToDokanLoggerAdapter(Microsoft.Extensions.Logging.ILogger log) => _log = log;

            /// <summary>
            /// Each Dokan level maps to the matching Microsoft level, and the message and args are
            /// passed through as a log template.
            /// </summary>
            public bool DebugEnabled => _log.IsEnabled(LogLevel.Debug);
            public void Debug(string message, params object[] args) => _log.LogDebug(message, args);
            public void Info(string message, params object[] args) => _log.LogInformation(message, args);
            public void Warn(string message, params object[] args) => _log.LogWarning(message, args);
            public void Error(string message, params object[] args) => _log.LogError(message, args);
            public void Fatal(string message, params object[] args) => _log.LogCritical(message, args);
            /// <summary>
            /// Does nothing, so the wrapped host logger is never disposed through this adapter.
            /// </summary>
            public void Dispose() { }
        }
    }
}
