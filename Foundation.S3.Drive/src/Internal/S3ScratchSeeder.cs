using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Foundation.S3;

namespace Foundation.S3.Drive.Internal;

/// <summary>
/// Open / seed logic the drive providers share for their
/// per-open-handle scratch files:
///
/// - <see cref="OpenAndMaybeSeedAsync"/> opens (or creates) the
///   scratch file and only pulls bytes from S3 when the caller
///   asked for a seed, so opens that don't need the remote content
///   skip the S3 GET.
/// </summary>
public static class S3ScratchSeeder
{
    /// <summary>
    /// Open <paramref name="scratchPath"/> for read/write and —
    /// iff <paramref name="seedFromS3"/> is true AND the scratch is
    /// empty AND <paramref name="expectedSize"/> is positive — stream
    /// the remote bytes in via <see cref="S3Client.GetObjectAsync"/>.
    ///
    /// On any throw during the seed, the scratch is truncated, the
    /// handle is closed and the exception propagates to the caller.
    /// </summary>
    public static async Task<FileStream> OpenAndMaybeSeedAsync(
        string scratchPath,
        S3Client s3,
        string bucket,
        string key,
        bool seedFromS3,
        long expectedSize,
        CancellationToken ct)
    {
        // OpenOrCreate keeps existing scratch content, which is why the seed below checks for an
        // empty file first.
        var fs = new FileStream(
            scratchPath,
            FileMode.OpenOrCreate,
            FileAccess.ReadWrite,
            FileShare.ReadWrite,
            bufferSize: 4096,
            useAsync: true);

        // A non-empty scratch is never overwritten, and zero-size objects skip the GET entirely.
        if (seedFromS3 && fs.Length == 0 && expectedSize > 0)
        {
            try
            {
                using var resp = await s3.GetObjectAsync(bucket, key, ct).ConfigureAwait(false);
                await resp.Body.CopyToAsync(fs, ct).ConfigureAwait(false);
                await fs.FlushAsync(ct).ConfigureAwait(false);
                // Rewinds so the caller reads from the start of the seeded bytes.
                fs.Position = 0;
            }
            catch
            {
                // Truncates a partial download so the caller never sees half-seeded content;
                // cancellation propagates too.
                fs.SetLength(0);
                fs.Dispose();
                throw;
            }
        }

        return fs;
    }
}
