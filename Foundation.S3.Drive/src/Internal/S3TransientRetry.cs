using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Foundation.S3;
using Foundation.S3.Models;
using Microsoft.Extensions.Logging;

namespace Foundation.S3.Drive.Internal;

/// <summary>
/// Exponential-backoff retry helper for the drive's S3 calls.
///
/// Retries on connection-reset-shaped failures (a socket closed
/// mid-PUT or mid-multipart upload) and on transient HTTP statuses
/// (<c>429</c>, <c>500</c>, <c>502</c>, <c>503</c>, <c>504</c>).
/// Permanent errors — <c>403 SignatureDoesNotMatch</c>,
/// <c>404 NotFound</c>, etc. — fall through unchanged so the
/// caller's existing error-mapping logic still applies.
///
/// Default policy: up to 5 attempts, i.e. 4 retries with
/// 250/500/1000/2000 ms base delays plus up to 50% jitter.
/// </summary>
public static class S3TransientRetry
{
    private const int DefaultMaxAttempts = 5;
    private const int BaseDelayMs = 250;
    private const int MaxDelayMs = 8000;

    /// <summary>
    /// Execute <paramref name="operation"/> with exponential-backoff
    /// retry on transient failures. Anything not classified
    /// <see cref="IsTransient"/> rethrows immediately so callers'
    /// existing error handling sees the original exception.
    /// </summary>
    public static async Task<T> RunAsync<T>(
        Func<CancellationToken, Task<T>> operation,
        string label,
        ILogger? log,
        CancellationToken ct,
        int maxAttempts = DefaultMaxAttempts)
    {
        var attempt = 0;
        while (true)
        {
            attempt++;
            try
            {
                // The same token is passed to each attempt and to the delay, so cancellation stops
                // both.
                return await operation(ct).ConfigureAwait(false);
            }
            catch (Exception ex) when (attempt < maxAttempts && !ct.IsCancellationRequested && IsTransient(ex))
            {
                // Example: attempts 1 to 4 wait 250, 500, 1000 and 2000 ms plus jitter before the
                // next try.
                var delayMs = BackoffMs(attempt);
                log?.LogWarning(
                    "Transient S3 error on {Label} (attempt {Attempt}/{Max}): {Type} {Msg}. Retrying in {Delay}ms.",
                    label, attempt, maxAttempts, ex.GetType().Name, ex.Message, delayMs);
                await Task.Delay(delayMs, ct).ConfigureAwait(false);
            }
        }
    }

    /// <summary>Void-returning overload — wraps the void delegate as
    /// a <c>Task&lt;bool&gt;</c> with a true-valued discard.</summary>
    public static Task RunAsync(
        Func<CancellationToken, Task> operation,
        string label,
        ILogger? log,
        CancellationToken ct,
        int maxAttempts = DefaultMaxAttempts)
    {
        // Reuses the generic loop so both overloads share one retry policy.
        return RunAsync<bool>(async c =>
        {
            await operation(c).ConfigureAwait(false);
            return true;
        }, label, log, ct, maxAttempts);
    }

    /// <summary>
    /// Decide whether an exception is a transient failure worth
    /// retrying.
    /// </summary>
    public static bool IsTransient(Exception ex) => ex switch
    {
        S3Exception s3 when s3.StatusCode is HttpStatusCode.TooManyRequests
            or HttpStatusCode.InternalServerError
            or HttpStatusCode.BadGateway
            or HttpStatusCode.ServiceUnavailable
            or HttpStatusCode.GatewayTimeout => true,
        S3Exception => false,
        HttpRequestException => true,
        TaskCanceledException => true,        // HttpClient query timeout maps here
        TimeoutException => true,
        System.IO.IOException => true,        // socket-level reset / broken pipe
        _ => false,
    };

    private static int BackoffMs(int attempt)
    {
        // base * 2^(attempt-1) with cap, plus up to 50% jitter so two
        // concurrent drive operations don't retry in lock-step.
        var exp = (long)BaseDelayMs << (attempt - 1);
        // The cap binds from attempt 6 onward (8000 ms), reachable only when maxAttempts is raised
        // above the default.
        var capped = (int)Math.Min(MaxDelayMs, exp);
        // Jitter is in [0, capped/2); Math.Max keeps the upper bound at least 1 so Next never gets
        // an empty range.
        var jitter = Random.Shared.Next(0, Math.Max(1, capped / 2));
        return capped + jitter;
    }
}
