using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using System.Windows;
using Drawing = System.Drawing;

namespace Foundation.Shell.Ui
{
    /// <summary>
    /// Computes every standard content hash for a file in a single
    /// streaming pass. We do all four at once because:
    /// <list type="number">
    ///   <item>Reading the file is the dominant cost; the cryptographic
    ///   transform itself is microseconds per block. Running four
    ///   algorithms in parallel from the same stream is essentially
    ///   free.</item>
    ///   <item>The dialog's value proposition is "everything I'd want
    ///   to verify a download", and the user shouldn't have to think
    ///   about which hash to ask for.</item>
    /// </list>
    ///
    /// MD5 / SHA-1 are tagged "legacy" in the UI because they're
    /// cryptographically broken but still published by every project's
    /// download page — and they're still useful for spotting transport
    /// corruption (NOT for verifying validity against an attacker,
    /// which is what SHA-256 / SHA-512 are for).
    /// </summary>
    public sealed class FileHashResult
    {
        public string Path { get; init; } = string.Empty;
        public long SizeBytes { get; init; }
        public string? Md5 { get; init; }
        public string? Sha1 { get; init; }
        public string? Sha256 { get; init; }
        public string? Sha512 { get; init; }
        public string? ErrorMessage { get; init; }
    }

    public static class FileHashService
    {
        // 64 KiB — large enough to amortise stream-call overhead.
        private const int BufferSize = 64 * 1024;

        /// <summary>
        /// Hash the file at <paramref 
        /// name="path"/>. Returns a result with <c>ErrorMessage</c>
        /// set on any failure path rather than throwing — keeps the
        /// async caller's state machine simple.
        ///
        /// Cancellation is observed between buffers, so a Cancel
        /// request lands within ~milliseconds even on a multi-GB
        /// file.
        /// </summary>
        public static FileHashResult Compute(string path, CancellationToken ct)
        {
            // Null and empty paths both end here, and the result has no Path set, so the caller
            // only gets ErrorMessage back.
            if (string.IsNullOrEmpty(path))
                return new FileHashResult { ErrorMessage = "Invalid path." };

            // Refuse folders explicitly — hashing a directory is
            // meaningful only for archives (.zip / .tar) which the
            // user can extract first. Saves a misleading "hash of
            // a directory" result that wouldn't match anything.
            if (!File.Exists(path))
                return new FileHashResult { Path = path, ErrorMessage = "Path no longer exists or is not a file." };

            try
            {
                // The size is read before the stream opens. If the file grows or shrinks while it
                // is being read, SizeBytes can differ from the bytes that were hashed.
                var fi = new FileInfo(path);
                long size = fi.Length;

                // Build four incremental hashers up front. Each
                // .AppendData call advances all four in lockstep;
                // .GetHashAndReset() at the end gives us the digest.
                using var md5 = IncrementalHash.CreateHash(HashAlgorithmName.MD5);
                // The four hashers are independent, so adding or dropping an algorithm only
                // touches its own line here and its own AppendData and digest lines.
                using var sha1 = IncrementalHash.CreateHash(HashAlgorithmName.SHA1);
                using var sha256 = IncrementalHash.CreateHash(HashAlgorithmName.SHA256);
                using var sha512 = IncrementalHash.CreateHash(HashAlgorithmName.SHA512);

                // Because the share mode is Read, opening fails with an IOException if another
                // process already holds the file open for writing.
                var streamOpts = new FileStreamOptions
                {
                    Mode = FileMode.Open,
                    Access = FileAccess.Read,
                    // FileShare.Read so other processes (Defender
                    // scan, the file's own program) don't collide.
                    Share = FileShare.Read,
                    // SequentialScan hints the FS to read-ahead
                    // aggressively. Free win for hashing.
                    Options = FileOptions.SequentialScan,
                    BufferSize = BufferSize,
                };

                using var fs = new FileStream(path, streamOpts);

                var buffer = new byte[BufferSize];
                int read;
                // Read returns 0 only at end of file. An empty file skips the loop and still
                // yields the four well-defined empty-input digests.
                while ((read = fs.Read(buffer, 0, buffer.Length)) > 0)
                {
                    // The check runs after each read, so a cancelled run still reads at most one
                    // more 64 KiB buffer. A cancel that lands after the last read is not seen and
                    // the full result comes back.
                    if (ct.IsCancellationRequested)
                    {
                        return new FileHashResult { Path = path, SizeBytes = size, ErrorMessage = "Cancelled." };
                    }

                    // Only the first read bytes are valid. The tail of the buffer still holds data
                    // from the previous chunk and must not be hashed.
                    ReadOnlySpan<byte> chunk = buffer.AsSpan(0, read);
                    md5.AppendData(chunk);
                    sha1.AppendData(chunk);
                    sha256.AppendData(chunk);
                    sha512.AppendData(chunk);
                }

                // Each digest has a fixed byte length: 16 for MD5, 20 for SHA-1, 32 for SHA-256
                // and 64 for SHA-512.
                byte[] md5Bytes = md5.GetHashAndReset();
                byte[] sha1Bytes = sha1.GetHashAndReset();
                byte[] sha256Bytes = sha256.GetHashAndReset();
                byte[] sha512Bytes = sha512.GetHashAndReset();

                // Hex doubles each length, giving 32, 40, 64 and 128 characters.
                return new FileHashResult
                {
                    Path = path,
                    SizeBytes = size,
                    Md5 = Hex(md5Bytes),
                    Sha1 = Hex(sha1Bytes),
                    Sha256 = Hex(sha256Bytes),
                    Sha512 = Hex(sha512Bytes),
                };
            }
            catch (UnauthorizedAccessException)
            {
                // This handler is listed before IOException. UnauthorizedAccessException is not an
                // IOException, so the order only keeps the messages distinct.
                return new FileHashResult
                {
                    Path = path,
                    ErrorMessage = "Access denied. Try running the shell " +
                                   "elevated, or close the program that's " +
                                   "holding this file open."
                };
            }
            catch (IOException ex)
            {
                return new FileHashResult
                {
                    Path = path,
                    ErrorMessage = "Couldn't read the file: " + ex.Message
                };
            }
            catch (Exception ex)
            {
                // The broad catch keeps the promise that this method never throws.
                // OperationCanceledException can't reach here, because cancellation is reported
                // through the Cancelled result.
                return new FileHashResult
                {
                    Path = path,
                    ErrorMessage = "Hash failed: " + ex.Message
                };
            }
        }

        /// <summary>
        /// Render a byte array as the canonical lowercase-hex
        /// format every verification tool expects.
        /// </summary>
        private static string Hex(byte[] bytes)
        {
            // Convert.ToHexString is the fast path, and we
            // lower-case to match Linux / macOS hash output. The
            // default uppercase is what .NET chooses but it's not
            // the universal convention.
            return Convert.ToHexString(bytes).ToLowerInvariant();
        }
    }
}
