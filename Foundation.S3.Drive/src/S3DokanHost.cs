using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using DokanNet;
using DokanNet.Logging;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using ILogger = DokanNet.Logging.ILogger;

namespace Foundation.S3.Drive
{
    /// <summary>
    /// <see cref="IHostedService"/> that mounts an S3 bucket at a Windows drive
    /// letter via Dokan and unmounts on host shutdown. Stop does an explicit
    /// <c>RemoveMountPoint</c> step before disposing the
    /// <c>DokanInstance</c>. The <see cref="S3DokanOperations"/> instance is
    /// injected; this class is the lifecycle glue.
    /// </summary>
    /// <remarks>
    /// One <c>s_mountGate</c> per process, retry-with-backoff
    /// <c>[250,500,1000,2000] ms</c> on mount. Logging is bridged to Dokan by
    /// the nested <c>MsExtToDokanLoggerAdapter</c> class.
    /// </remarks>
    public sealed class S3DokanHost : IHostedService, IDisposable
    {
        private readonly S3DriveOptions _opts;
        private readonly S3DokanOperations _ops;
        private readonly ILogger<S3DokanHost> _log;
        private DokanNet.Dokan _dokan;
        private DokanInstance _instance;

        /// <summary>Mount gate: one mount at a time per process.</summary>
        /// <remarks>
        /// Static (not instance) because Dokan's user-mode state is per-process,
        /// not per-host-instance. The gate serializes cleanup and build across
        /// mounts.
        /// </remarks>
        private static readonly SemaphoreSlim s_mountGate = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Back-off delays applied between failed <c>DokanInstanceBuilder.Build</c>
        /// attempts before giving up and rethrowing the last exception.
        /// </summary>
        private static readonly int[] s_buildRetryBackoffMs = { 250, 500, 1000, 2000 };

        public S3DokanHost(S3DriveOptions opts, S3DokanOperations ops, ILogger<S3DokanHost> log)
        {
            _opts = opts ?? throw new ArgumentNullException(nameof(opts));
            _ops = ops ?? throw new ArgumentNullException(nameof(ops));
            _log = log;
        }

        public async Task StartAsync(CancellationToken ct)
        {
            // Validation runs before the gate is taken, so invalid options throw without waiting
            // on another mount.
            _opts.Validate();
            // A null host logger gives Dokan a NullLogger, and every _log call in this class uses
            // ?. for the same reason.
            var dokanLog = _log is null ? (ILogger)new NullLogger() : new MsExtToDokanLoggerAdapter(_log);
            // The wait happens before the try, so a cancellation here never reaches the finally
            // and never releases a slot it did not take.
            await s_mountGate.WaitAsync(ct).ConfigureAwait(false);
            try
            {
                // A Dokan whose constructor fails to load dokan2 is still finalized, and its
                // finalizer calls dokan2 again on the finalizer thread, which ends the process:
                // the library is loaded first, so a missing one throws here and no Dokan is built.
                NativeLibrary.Load("dokan2.dll", typeof(Dokan).Assembly, null);
                // Best-effort cleanup of a mount point left behind by a prior process.
                TryClearStaleMountPoint(dokanLog);
                _instance = await BuildWithRetriesAsync(dokanLog, ct).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Every failure, including cancellation during back-off, is wrapped here, so
                // callers see InvalidOperationException rather than OperationCanceledException.
                throw new InvalidOperationException(
                    $"Dokan mount failed at {_opts.MountPoint}: {ex.Message}. " +
                    "Is the Dokan2 driver installed and is the drive letter free?", ex);
            }
            finally
            {
                // Released before the success log, so another host may start mounting while this
                // one is still logging.
                s_mountGate.Release();
            }
            _log?.LogInformation("Mounted S3 bucket {Bucket} at {Mount} via Dokan",
                _opts.Bucket, _opts.MountPoint);
        }

        /// <summary>
        /// Issues <c>RemoveMountPoint</c> for the configured mount point and
        /// swallows whatever it throws (expected when nothing is bound there),
        /// logging the outcome at debug level.
        /// </summary>
        private void TryClearStaleMountPoint(ILogger dokanLog)
        {
            try
            {
                // A separate short-lived handle is used so the cleanup never touches _dokan, which
                // BuildInstance sets afterwards.
                using var tmp = new Dokan(dokanLog);
                tmp.RemoveMountPoint(_opts.MountPoint);
                _log?.LogDebug("Pre-mount cleanup at {Mount}: RemoveMountPoint issued (no-op if nothing was claimed there).", _opts.MountPoint);
            }
            catch (Exception ex)
            {
                _log?.LogDebug("Pre-mount cleanup at {Mount} threw {Type} ({Msg}); proceeding anyway.", _opts.MountPoint, ex.GetType().Name, ex.Message);
            }
        }

        /// <summary>
        /// Calls <see cref="BuildInstance" /> until it succeeds, waiting
        /// <c>s_buildRetryBackoffMs</c> between failed attempts, and rethrows
        /// the last <see cref="DokanException"/> when all attempts fail.
        /// </summary>
        private async Task<DokanInstance> BuildWithRetriesAsync(ILogger dokanLog, CancellationToken ct)
        {
            // One initial attempt plus one retry per back-off entry, so four delays give five
            // attempts.
            int maxAttempts = s_buildRetryBackoffMs.Length + 1;
            DokanException lastEx = null;
            for (int attempt = 0; attempt < maxAttempts; attempt++)
            {
                try
                {
                    return BuildInstance(dokanLog);
                }
                catch (DokanException ex)
                {
                    lastEx = ex;
                }

                // Release the Dokan handle the prior attempt opened;
                // ignore disposal exceptions.
                try { _dokan?.Dispose(); } catch { }
                _dokan = null;

                // The last attempt skips the wait, so five attempts give at most four delays,
                // 250+500+1000+2000 = 3750 ms in all, before the last DokanException is rethrown.
                if (attempt == maxAttempts - 1) break;
                var delay = s_buildRetryBackoffMs[attempt];
                _log?.LogWarning("Dokan mount at {Mount} attempt {Attempt}/{Total} threw {Type} ({Msg}); waiting {Delay}ms before retry.",
                    _opts.MountPoint, attempt + 1, maxAttempts,
                    lastEx.GetType().Name, lastEx.Message, delay);
                // Cancellation during the back-off surfaces as-is.
                try { await Task.Delay(delay, ct).ConfigureAwait(false); }
                catch (OperationCanceledException) { throw; }
            }
            // lastEx is non-null here because the loop runs at least once and only a caught
            // DokanException reaches this line.
            throw lastEx!;
        }

        private DokanInstance BuildInstance(ILogger dokanLog)
        {
            // Each attempt opens a new Dokan handle and stores it in _dokan, so a failed attempt
            // must dispose it before the next one overwrites the field.
            _dokan = new Dokan(dokanLog);
            var builder = new DokanInstanceBuilder(_dokan);
            builder.ConfigureLogger(() => dokanLog);
            builder.ConfigureOptions(o =>
            {
                o.MountPoint = _opts.MountPoint;
                var flags = DokanOptions.RemovableDrive
                          | DokanOptions.MountManager;
                // WriteProtection is added only when ReadOnly is set; the removable and
                // mount-manager flags are always present.
                if (_opts.ReadOnly) flags |= DokanOptions.WriteProtection;
                o.Options = flags;
            });
            return builder.Build(_ops);
        }

        public Task StopAsync(CancellationToken ct)
        {
            // RemoveMountPoint runs before the instance is disposed, and every step swallows its
            // own exception so a failure in one still lets the later ones run.
            try { if (_dokan != null && _opts.MountPoint != null) _dokan.RemoveMountPoint(_opts.MountPoint); } catch { }
            try { _instance?.Dispose(); } catch { }
            try { _dokan?.Dispose(); } catch { }
            // Fields are cleared after disposal so a later Dispose call does not dispose the same
            // objects a second time.
            _instance = null;
            _dokan = null;
            return Task.CompletedTask;
        }

        public void Dispose()
        {
            try { _instance?.Dispose(); } catch { }
            try { _dokan?.Dispose(); } catch { }
            _instance = null;
            _dokan = null;
        }

        /// <summary>
        /// Bridges the host's <c>Microsoft.Extensions.Logging.ILogger</c> to
        /// Dokan's <c>ILogger</c>. Dispose is a no-op because the host owns the
        /// underlying logger.
        /// <para>
        /// Mapping: <c>Debug =&gt; LogDebug</c>, <c>Info =&gt; LogInformation</c>,
        /// <c>Warn =&gt; LogWarning</c>, <c>Error =&gt; LogError</c>,
        /// <c>Fatal =&gt; LogCritical</c>.
        /// </para>
        /// </summary>
        private sealed class MsExtToDokanLoggerAdapter : ILogger
        {
            private readonly Microsoft.Extensions.Logging.ILogger _log;

            public MsExtToDokanLoggerAdapter(Microsoft.Extensions.Logging.ILogger log) => _log = log;

            public bool DebugEnabled => _log.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Debug);

            public void Debug(string message, params object[] args) => _log.LogDebug(message, args);
            public void Info(string message, params object[] args) => _log.LogInformation(message, args);
            public void Warn(string message, params object[] args) => _log.LogWarning(message, args);
            public void Error(string message, params object[] args) => _log.LogError(message, args);
            public void Fatal(string message, params object[] args) => _log.LogCritical(message, args);
            /// <summary>
            /// The wrapped logger is owned by the host and left open.
            /// </summary>
            public void Dispose() { /* host owns the underlying logger */ }
        }
    }
}
