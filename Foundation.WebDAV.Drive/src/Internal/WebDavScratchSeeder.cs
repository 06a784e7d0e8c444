using Foundation.WebDAV.Client;

namespace Foundation.WebDAV.Drive.Internal;

/// <summary>
/// Opens a scratch file for RW and optionally pre-fills it with the full server
/// content for the given key. Used by write-back paths to be robust against zero-out
/// writes (callers that hold the file handle open and call ReOpenStream after writes
/// rely on the scratch being the full, current content).
///
/// Kept separate from <see cref="WebDavDokanOperations"/> so it can be unit-tested
/// without a Dokan filesystem.
/// </summary>
public static class WebDavScratchSeeder
{
    /// <summary>
    /// Opens <paramref name="scratchPath"/> for RW. If <paramref name="seedFromServer"/>
    /// is true and the scratch is currently empty, streams the server content into it so
    /// subsequent reads + the handle see the real file. On the truncation case, the fresh
    /// empty file opens with <paramref name="seedFromServer"/> false and a subsequent
    /// realistic re-open sees the 0-byte result — the caller's intent is preserved.
    /// </summary>
    public static async Task<FileStream> OpenAndMaybeSeedAsync(
        string scratchPath,
        WebDavClient client,
        string key,
        bool seedFromServer,
        long expectedSize,
        CancellationToken ct)
    {
        // OpenOrCreate keeps existing scratch content, so a reopen after earlier writes never
        // discards them.
        FileStream fs = new(
            scratchPath,
            FileMode.OpenOrCreate, FileAccess.ReadWrite,
            FileShare.ReadWrite, 4096, useAsync: true);

        // Seeding needs all three conditions: a non-empty scratch is never overwritten, and
        // expectedSize 0 skips the GET for empty files.
        if (seedFromServer && fs.Length == 0 && expectedSize > 0)
        {
            try
            {
                using HttpResponseMessage resp = await client.GetAsync(
                    key, ct: ct).ConfigureAwait(false);
                using Stream body = await resp.Content.ReadAsStreamAsync(ct).ConfigureAwait(false);
                await body.CopyToAsync(fs, ct).ConfigureAwait(false);
                await fs.FlushAsync(ct).ConfigureAwait(false);
                // Position is rewound so the caller reads and writes from the start rather than
                // from the end of the seeded data.
                fs.Position = 0;
            }
            catch
            {
                // Seeding failed: clear any partial content so a later open seeds again, close
                // the handle and surface the error rather than hand out an incomplete scratch.
                fs.SetLength(0);
                fs.Dispose();
                throw;
            }
        }

        return fs;
    }
}
