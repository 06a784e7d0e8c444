namespace Foundation.S3.Drive;

/// <summary>
/// Visible phase the crawler is currently in. Public so the
/// status-boat / tray UI can render "indexing 47% / warming 12% /
/// idle / paused on metered connection."
/// </summary>
public enum CrawlerPhase
{
    /// <summary>Crawler disabled by options, or mount offline.</summary>
    Idle,

    /// <summary>Pass 1: parallel HEAD/getattr-equivalent across <c>PrefetchPaths</c>.</summary>
    IndexingMetadata,

    /// <summary>Pass 2: chunk warming of user's working-set files.</summary>
    WarmingContent,

    /// <summary>
    /// Crawler idle because the network is metered / no
    /// foreground read has happened recently / cap is full.
    /// </summary>
    PausedMetered,
}
