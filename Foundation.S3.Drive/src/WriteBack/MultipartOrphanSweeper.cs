using Foundation.S3.Models;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Foundation.S3.Drive.WriteBack;

/// <summary>
/// BR-FSW-S3Drive-003 Envelope sub-item (2): background sweep that aborts
/// the S3 multipart uploads whose lifecycle was cut short by a
/// crash / mid-multipart network drop / orderly-shutdown-racing-the-
/// write-back-drain, and that S3 therefore left open.
///
/// Orphaned multipart uploads keep their already-uploaded parts STORED
/// and BILLABLE indefinitely and never appear in an object listing
/// (<see cref="S3Client.ListMultipartUploadsAsync"/>). Bucket lifecycle
/// rules are the preferred long-term fix but need bucket config the
/// drive host may not own; this is the in-process belt.
///
/// - Makes one pass over the mount's bucket/prefix when the host starts,
///   paging through <see cref="S3Client.ListMultipartUploadsAsync"/> and
///   aborting every upload older than
///   <see cref="S3DriveOptions.AbortOrphanedUploadsOlderThan"/> through
///   <see cref="S3Client.AbortMultipartUploadAsync"/>.
/// - Conservative by age: a LIVE upload has seconds-to-minutes of age
///   (its consumer drains and completes or aborts it immediately), so
///   a threshold of hours never touches live work.
/// - Per-upload abort failures are logged (scrubbed) and the sweep
///   continues — one failed abort never stalls the rest, and the next
///   host start retries anything still past the age bound.
/// </summary>
public sealed class MultipartOrphanSweeper : BackgroundService
{
    private readonly S3DriveOptions _opts;
    private readonly S3Client _s3;
    private readonly ILogger<MultipartOrphanSweeper> _log;

    /// <summary>Creates the sweeper over the mount options and S3 client.</summary>
    public MultipartOrphanSweeper(S3DriveOptions opts, S3Client s3, ILogger<MultipartOrphanSweeper> log)
    {
        _opts = opts ?? throw new ArgumentNullException(nameof(opts));
        _s3 = s3 ?? throw new ArgumentNullException(nameof(s3));
        // The logger may be null, so every log call below uses ?. and logging is skipped instead
        // of throwing.
        _log = log;
    }

    /// <summary>
    /// Pure orphan selection: the uploads in the (already-paged)
    /// listing whose initiation time is older than
    /// <paramref name="nowUtc"/> − <paramref name="maxAge"/>. Extracted as
    /// a pure function so it is unit-testable without pager or clock
    /// mechanics.
    /// </summary>
    internal static List<MultipartUpload> SelectOrphans(
        IEnumerable<MultipartUpload> uploads, DateTime nowUtc, TimeSpan maxAge)
    {
        // Worked example: with nowUtc 12:00 and maxAge 6h the cutoff is 06:00. An upload started
        // at 05:59 is selected; one started at exactly 06:00 is not, because the comparison is
        // strict.
        var cutoff = nowUtc - maxAge;
        // A null listing yields an empty list. Entries that are null, have no UploadId, or have a
        // default InitiatedUtc are never selected, since an unknown age is not treated as old.
        return (uploads ?? Enumerable.Empty<MultipartUpload>())
            .Where(u => u != null && !string.IsNullOrEmpty(u.UploadId)
                        && u.InitiatedUtc != default && u.InitiatedUtc < cutoff)
            .ToList();
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        // A read-only / offline mount never writes; nothing to sweep.
        if (_opts.ReadOnly || _opts.Offline)
        {
            return;
        }

        var maxAge = _opts.AbortOrphanedUploadsOlderThan;
        // A zero or negative age limit turns the sweep off entirely.
        if (maxAge <= TimeSpan.Zero)
        {
            return;
        }

        try
        {
            // An empty RootPrefix becomes null, so the listing covers the whole bucket instead of
            // filtering on an empty prefix.
            var prefix = string.IsNullOrEmpty(_opts.RootPrefix) ? null : _opts.RootPrefix;
            // The clock is read once, so every page is judged against the same cutoff however long
            // paging takes.
            var now = DateTime.UtcNow;
            int aborted = 0, scanned = 0;
            string? keyMarker = null, uploadIdMarker = null;
            while (!stoppingToken.IsCancellationRequested)
            {
                var page = await _s3.ListMultipartUploadsAsync(
                    _opts.Bucket, prefix, keyMarker, uploadIdMarker,
                    cancellationToken: stoppingToken).ConfigureAwait(false);
                // This counts every listed upload, including ones too young to abort; it feeds
                // only the summary log.
                scanned += page.Uploads.Count;
                foreach (var orphan in SelectOrphans(page.Uploads, now, maxAge))
                {
                    // Failures are caught per upload, so one rejected abort does not end the pass
                    // over the remaining uploads or pages.
                    try
                    {
                        await _s3.AbortMultipartUploadAsync(
                            _opts.Bucket, orphan.Key, orphan.UploadId, stoppingToken)
                            .ConfigureAwait(false);
                        aborted++;
                    }
                    catch (Exception ex)
                    {
                        _log?.LogWarning(ex,
                            "MultipartOrphanSweeper: abort failed for '{Key}' (uploadId {Id}).",
                            LogScrubber.Key(orphan.Key),
                            LogScrubber.Mask(orphan.UploadId, 2));
                    }
                }
                // A page that is not truncated is the last one.
                if (!page.IsTruncated)
                {
                    break;
                }
                // Both markers move forward together, because the listing resumes after a key and
                // upload-id pair.
                keyMarker = page.NextKeyMarker;
                uploadIdMarker = page.NextUploadIdMarker;
            }
            // A pass that aborts nothing stays silent.
            if (aborted > 0)
            {
                _log?.LogInformation(
                    "MultipartOrphanSweeper: aborted {Aborted} orphaned multipart upload(s) older than {Age} (scanned {Scanned}).",
                    aborted, maxAge, scanned);
            }
        }
        catch (OperationCanceledException) when (stoppingToken.IsCancellationRequested)
        {
            // Shutdown mid-pass.
        }
        catch (Exception ex)
        {
            // A broken sweep must never crash the host; log and stop.
            _log?.LogWarning(ex, "MultipartOrphanSweeper: sweep failed (non-fatal).");
        }
    }
}
