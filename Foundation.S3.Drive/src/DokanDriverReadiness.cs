using System;
using System.Diagnostics;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace Foundation.S3.Drive
{
    /// <summary>
    /// Best-effort guard against the boot-time race between the drive
    /// service and the Dokan kernel service (<c>dokan2</c>): polls
    /// <c>dokan2</c>'s state via <see cref="ServiceController"/> and lets the
    /// caller proceed once it reaches <see cref="ServiceControllerStatus.Running"/>.
    /// </summary>
    public static class DokanDriverReadiness
    {
        private const string ServiceName = "dokan2";

        /// <summary>
        /// Polls <c>dokan2</c>'s SCM state every 200 ms until it reports
        /// <see cref="ServiceControllerStatus.Running"/> or until
        /// <paramref name="timeout"/> elapses.
        ///
        /// Returns immediately if <c>dokan2</c> cannot be queried
        /// (<see cref="ServiceController"/> throws
        /// <see cref="InvalidOperationException"/>, e.g. when Dokan is not
        /// installed); the subsequent mount call then surfaces the error.
        ///
        /// Returns after the timeout even if the driver is still not
        /// running, so the service still starts on a slow-driver machine.
        /// Also returns when <paramref name="ct"/> is cancelled.
        /// </summary>
        public static async Task WaitForServiceRunningAsync(
            TimeSpan timeout,
            ILogger? log = null,
            CancellationToken ct = default)
        {
            // Ensures that later calls never need a null check.
            log = log ?? Microsoft.Extensions.Logging.Abstractions.NullLogger.Instance;

            var sw = Stopwatch.StartNew();
            int attempts = 0;
            ServiceControllerStatus? lastStatus = null;
            while (true)
            {
                attempts++;
                try
                {
                    // A new controller is created on each poll, so the status is fresh rather than
                    // a cached value.
                    using var sc = new ServiceController(ServiceName);
                    ServiceControllerStatus status = sc.Status;
                    lastStatus = status;
                    if (status == ServiceControllerStatus.Running)
                    {
                        // A Running status on the first poll is the normal case and is not logged.
                        if (attempts > 1)
                        {
                            log.LogInformation(
                                "DokanDriverReadiness: dokan2 service reached Running after {Attempts} polls ({Elapsed}ms).",
                                attempts, sw.ElapsedMilliseconds);
                        }
                        return;
                    }
                }
                catch (Exception ex) when (ex is InvalidOperationException or PlatformNotSupportedException)
                {
                    // Service not queryable. Bail out so the mount call
                    // surfaces the error instead of us spinning on a
                    // missing service.
                    log.LogInformation(
                        "DokanDriverReadiness: dokan2 service not queryable " +
                        "({Type}: {Msg}); skipping readiness wait.",
                        ex.GetType().Name, ex.Message);
                    return;
                }

                // Checked after the query, so at least one poll always happens, even with a zero
                // timeout.
                if (sw.Elapsed >= timeout)
                {
                    log.LogWarning(
                        "DokanDriverReadiness: dokan2 service still {Status} " +
                        "after {Elapsed:0.#}s ({Attempts} polls). Proceeding " +
                        "anyway; mount calls will surface the kernel-readiness " +
                        "error if it really isn't up.",
                        lastStatus, sw.Elapsed.TotalSeconds, attempts);
                    return;
                }

                try
                {
                    // The fixed 200 ms poll means the real wait can exceed the timeout by up to
                    // one interval plus the query time.
                    await Task.Delay(200, ct).ConfigureAwait(false);
                }
                catch (TaskCanceledException)
                {
                    // Cancellation ends the wait quietly instead of propagating, in line with the
                    // best-effort contract.
                    return;
                }
            }
        }
    }
}
