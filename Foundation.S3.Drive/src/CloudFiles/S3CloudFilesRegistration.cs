using System.Runtime.InteropServices.WindowsRuntime;
using Microsoft.Extensions.Logging;
using Windows.Security.Cryptography;
using Windows.Storage;
using Windows.Storage.Provider;

namespace Foundation.S3.Drive.CloudFiles;

/// <summary>
/// Thin wrapper around the Windows.Storage.Provider.StorageProviderSyncRootManager API.
/// </summary>
internal static class S3CloudFilesRegistration
{
    /// <summary>
    /// Sync root id must be unique per user+mount.
    /// </summary>
    public static string BuildSyncRootId(string providerName, string mountId)
    {
        if (string.IsNullOrWhiteSpace(providerName))
            throw new ArgumentException("providerName is required.", nameof(providerName));
        // Spaces are stripped so "My Drive" becomes "MyDrive". The id then reads
        // "MyDrive!<sid>!<mountId>", with "!" separating the three parts.
        var providerPart = providerName.Replace(" ", string.Empty);
        string userSid;
        // If the current identity or its SID cannot be read, the fixed SID "S-1-0-0" is used.
        // Every such caller then gets the same id for a given mount.
        try { using var identity = System.Security.Principal.WindowsIdentity.GetCurrent(); userSid = identity.User?.Value ?? "S-1-0-0"; }
        catch { userSid = "S-1-0-0"; }
        return $"{providerPart}!{userSid}!{mountId}";
    }

    /// <summary>
    /// Registers the sync root with the OS unless an up-to-date registration already exists.
    /// A registration whose policy or display name has drifted is replaced.
    /// </summary>
    public static async Task EnsureRegisteredAsync(S3DriveOptions opts, Microsoft.Extensions.Logging.ILogger? log)
    {
        if (opts is null) throw new ArgumentNullException(nameof(opts));
        if (string.IsNullOrWhiteSpace(opts.SyncRootPath))
            throw new InvalidOperationException("SyncRootPath is required.");

        Directory.CreateDirectory(opts.SyncRootPath);

        // The path-keyed eviction runs first. The id-keyed lookup below only finds our own id, so
        // a foreign registration at this path would otherwise still collide with Register.
        var syncRootId = BuildSyncRootId(opts.CloudFilesProviderName, opts.MountId);

        // Evict any foreign sync root registered at the same path under a different id.
        await EvictOrphanedSyncRootAtPathAsync(opts.SyncRootPath, syncRootId, log).ConfigureAwait(false);

        try
        {
            // This lookup throws when the id is absent. The catch below treats any failure as "not
            // registered" and falls through to Register.
            var existing = StorageProviderSyncRootManager.GetSyncRootInformationForId(syncRootId);
            if (existing is not null)
            {
                if (HasPolicyDrift(existing, opts, log))
                {
                    log?.LogWarning(
                        "Existing CloudFiles sync root has a stale policy / DisplayName; moving aside + re-registering ({Id}).",
                        syncRootId);
                    // Move the old folder aside rather than clearing it in place; the backup
                    // folder is retained for manual recovery.
                    var backup = MakeOrphanBackupPath(opts.SyncRootPath);
                    try
                    {
                        // The folder is recreated right after the move because
                        // GetFolderFromPathAsync and Register need an existing, empty folder at
                        // the path.
                        Directory.Move(opts.SyncRootPath, backup);
                        Directory.CreateDirectory(opts.SyncRootPath);
                        log?.LogWarning(
                            "Policy/DisplayName drift: moved sync root aside. Backup retained at '{Backup}'; manual deletion safe once you've confirmed nothing valuable lives there. Fresh sync root at '{Path}'.",
                            backup, opts.SyncRootPath);
                    }
                    catch (Exception moveEx)
                    {
                        log?.LogWarning(
                            "Policy/DisplayName drift: Directory.Move('{Path}' -> '{Backup}') failed: {Type}: {Msg}. Falling back to in-place clear (less reliable).",
                            opts.SyncRootPath, backup, moveEx.GetType().Name, moveEx.Message);
                        // If the move failed, the old contents are removed best-effort in place.
                        // Some entries may survive, and registration still proceeds.
                        ClearSyncRootContents(opts.SyncRootPath, log);
                    }
                    // Unregister failure is only logged. Register below is attempted anyway and
                    // may then fail on the existing id.
                    try { StorageProviderSyncRootManager.Unregister(syncRootId); }
                    catch (Exception unregEx)
                    {
                        log?.LogWarning(
                            "Stale-registration unregister failed: {Type}: {Msg}",
                            unregEx.GetType().Name, unregEx.Message);
                    }
                    // fall through to Register below
                }
                else
                {
                    log?.LogDebug("CloudFiles sync root already registered: {Id} -> {Path}",
                        syncRootId, opts.SyncRootPath);
                    // This is the only path that skips Register: a registration exists and matches
                    // policy and display name.
                    return;
                }
            }
        }
        catch (Exception ex)
        {
            // GetSyncRootInformationForId returns E_NOT_FOUND if absent; log at debug and continue.
            log?.LogDebug("GetSyncRootInformationForId returned not-found (or failed): {Type}: {Msg}",
                ex.GetType().Name, ex.Message);
        }

        // The folder exists here: it was created at the start, or recreated after a move-aside.
        var folder = await StorageFolder.GetFolderFromPathAsync(opts.SyncRootPath);

        // Icon source: the host executable's icon resource.
        var iconResource = $"{System.Environment.ProcessPath ?? "explorer.exe"},-101";

        // PopulationPolicy, InSyncPolicy and DisplayNameResource must stay equal to what
        // HasPolicyDrift checks. Otherwise every start sees drift and moves the folder aside
        // again.
        StorageProviderSyncRootManager.Register(new StorageProviderSyncRootInfo
        {
            Id = syncRootId,
            Path = folder,
            DisplayNameResource = EffectiveDisplayName(opts),
            IconResource = iconResource,
            Version = "1.0.0",
            HydrationPolicy = StorageProviderHydrationPolicy.Partial,
            HydrationPolicyModifier = StorageProviderHydrationPolicyModifier.AutoDehydrationAllowed,
            PopulationPolicy = StorageProviderPopulationPolicy.Full,
            InSyncPolicy = StorageProviderInSyncPolicy.PreserveInsyncForSyncEngine,
            HardlinkPolicy = StorageProviderHardlinkPolicy.None,
            // Context identifies the provider, mount and provider id of this sync root.
            Context = CryptographicBuffer.ConvertStringToBinary(
                $"{opts.CloudFilesProviderName.Replace(" ", string.Empty).ToLowerInvariant()}:{opts.MountId}:{opts.CloudFilesProviderId:D}",
                Windows.Security.Cryptography.BinaryStringEncoding.Utf8),
        });

        log?.LogInformation("Registered CloudFiles sync root: {Id} -> {Path}", syncRootId, opts.SyncRootPath);
    }

    /// <summary>
    /// An empty or whitespace display name falls back to the provider name. Register and
    /// HasPolicyDrift both use this method, so they compare the same value.
    /// </summary>
    private static string EffectiveDisplayName(S3DriveOptions opts) =>
        string.IsNullOrWhiteSpace(opts.CloudFilesDisplayName)
            ? opts.CloudFilesProviderName
            : opts.CloudFilesDisplayName!;

    /// <summary>
    /// Detects a foreign sync root registered at <paramref name="syncRootPath"/> under an id
    /// other than <paramref name="wantedId"/> and evicts it: the folder is moved aside (or
    /// cleared in place if the move fails) and the foreign registration is unregistered,
    /// so that our Register call does not collide with it.
    /// </summary>
    private static async Task EvictOrphanedSyncRootAtPathAsync(
        string syncRootPath, string wantedId, Microsoft.Extensions.Logging.ILogger? log)
    {
        // Path-keyed orphan: folder + foreign id.
        StorageFolder folder;
        try
        {
            folder = await StorageFolder.GetFolderFromPathAsync(syncRootPath);
        }
        catch (Exception ex)
        {
            // Path doesn't exist (or isn't accessible) — nothing for us to evict here.
            log?.LogDebug("Path-orphan check: GetFolderFromPathAsync('{Path}') failed: {Type}: {Msg}",
                syncRootPath, ex.GetType().Name, ex.Message);
            // A null folder skips the whole check below.
            folder = null!;
        }

        if (folder is not null)
        {
            StorageProviderSyncRootInfo? existing;
            try
            {
                existing = StorageProviderSyncRootManager.GetSyncRootInformationForFolder(folder);
            }
            catch (Exception ex)
            {
                // Common when the folder exists but was never registered as a sync root.
                log?.LogDebug("Path-orphan check: GetSyncRootInformationForFolder('{Path}') returned no match: {Type}: {Msg}",
                    syncRootPath, ex.GetType().Name, ex.Message);
                existing = null;
            }

            if (existing is not null)
            {
                var existingId = existing.Id ?? string.Empty;
                // Ordinal comparison means an id differing only in letter case counts as foreign
                // and is evicted.
                if (!string.Equals(existingId, wantedId, StringComparison.Ordinal))
                {
                    log?.LogWarning(
                        "Path-orphan check: found foreign sync root at '{Path}' (existingId='{ExistingId}', wantedId='{WantedId}'); evicting.",
                        syncRootPath, existingId, wantedId);

                    // Move the orphan folder out of the way rather than emptying it in
                    // place: the old folder goes to a backup path retained for manual
                    // recovery, and a fresh empty folder takes its place for Register.
                    var backupTarget = MakeOrphanBackupPath(syncRootPath);
                    try
                    {
                        Directory.Move(syncRootPath, backupTarget);
                        Directory.CreateDirectory(syncRootPath);
                        log?.LogWarning(
                            "Path-orphan check: moved orphan folder aside. Backup retained at '{Backup}'; manual deletion safe once you've confirmed nothing valuable lives there. Fresh sync root at '{Path}'.",
                            backupTarget, syncRootPath);
                    }
                    catch (Exception moveEx)
                    {
                        // Fall back to in-place clear — less reliable but better than
                        // leaving the orphan content in place.
                        log?.LogWarning(
                            "Path-orphan check: Directory.Move('{Path}' -> '{Backup}') failed: {Type}: {Msg}. Falling back to in-place clear (less reliable).",
                            syncRootPath, backupTarget, moveEx.GetType().Name, moveEx.Message);
                        ClearSyncRootContents(syncRootPath, log);
                    }

                    try
                    {
                        StorageProviderSyncRootManager.Unregister(existingId);
                    }
                    catch (Exception unregEx)
                    {
                        log?.LogWarning(
                            "Path-orphan check: Unregister('{ExistingId}') failed: {Type}: {Msg}. Continuing — Register may still succeed.",
                            existingId, unregEx.GetType().Name, unregEx.Message);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns a sibling folder path next to <paramref name="syncRootPath"/> with a
    /// date + time suffix so a previously-evicted folder isn't overwritten by the
    /// next eviction. Example: "C:\\Sync" -> "C:\\Sync.orphan-20260501-154233".
    /// </summary>
    private static string MakeOrphanBackupPath(string syncRootPath)
    {
        // Trailing separators are trimmed so the suffix attaches to the folder name: "C:\Sync\"
        // becomes "C:\Sync.orphan-20260501-154233". The stamp has one-second resolution. A second
        // eviction in the same second targets an existing path, so the move fails and the in-place
        // clear runs instead.
        var trimmed = syncRootPath.TrimEnd('\\', '/');
        var stamp = DateTime.UtcNow.ToString("yyyyMMdd-HHmmss");
        return $"{trimmed}.orphan-{stamp}";
    }

    /// <summary>
    /// Compares the persisted sync-root registration against what we'd register
    /// with today. Drift in any of these forces a move-aside and re-register:
    ///   PopulationPolicy=Full
    ///   InSyncPolicy=PreserveInsyncForSyncEngine
    ///   DisplayNameResource=&lt;effective CloudFiles display name&gt;
    /// A registration that cannot be read is treated as drift.
    /// </summary>
    private static bool HasPolicyDrift(StorageProviderSyncRootInfo existing, S3DriveOptions opts, Microsoft.Extensions.Logging.ILogger? log)
    {
        try
        {
            var currentPopulation = existing.PopulationPolicy;
            if (currentPopulation != StorageProviderPopulationPolicy.Full)
            {
                log?.LogInformation(
                    "Existing CloudFiles sync root PopulationPolicy={Current}, want Full; flagging as drift.",
                    currentPopulation);
                return true;
            }

            var currentInSync = existing.InSyncPolicy;
            if (currentInSync != StorageProviderInSyncPolicy.PreserveInsyncForSyncEngine)
            {
                log?.LogInformation(
                    "Existing CloudFiles sync root InSyncPolicy={Current}, want PreserveInsyncForSyncEngine; flagging as drift.",
                    currentInSync);
                return true;
            }

            // ── DisplayName drift ────────────────────────────────────────────
            // A registration made under another display name is replaced so the
            // sync root follows the current name.
            var wantedDisplay = EffectiveDisplayName(opts) ?? string.Empty;
            var currentDisplay = existing.DisplayNameResource ?? string.Empty;
            if (!string.Equals(wantedDisplay, currentDisplay, StringComparison.Ordinal))
            {
                log?.LogInformation(
                    "Existing CloudFiles sync root DisplayName='{Current}', want '{Wanted}'; flagging as drift.",
                    currentDisplay, wantedDisplay);
                return true;
            }

            return false;
        }
        catch (Exception ex)
        {
            log?.LogWarning(
                "Could not read policy off existing sync root ({Type}: {Msg}); treating as drift.",
                ex.GetType().Name, ex.Message);
            // An unreadable registration counts as drift, so it is moved aside and re-registered
            // rather than kept.
            return true;
        }
    }

    /// <summary>
    /// Best-effort delete of every direct child of <paramref name="syncRootPath"/>.
    /// Directories are removed recursively; files have their attributes reset
    /// then deleted. Errors are logged at warning level and do not stop the sweep.
    /// </summary>
    private static void ClearSyncRootContents(string syncRootPath, Microsoft.Extensions.Logging.ILogger? log)
    {
        if (string.IsNullOrEmpty(syncRootPath) || !Directory.Exists(syncRootPath))
            return;

        var cleared = 0;
        var failed = 0;
        // Only direct children are enumerated. The root folder itself stays, so the path remains
        // valid for Register.
        foreach (var entry in Directory.EnumerateFileSystemEntries(syncRootPath))
        {
            try
            {
                if (Directory.Exists(entry))
                {
                    Directory.Delete(entry, recursive: true);
                }
                else
                {
                    // Resetting attributes lets File.Delete remove read-only files. A failure here
                    // is ignored and the delete is still tried.
                    try { File.SetAttributes(entry, System.IO.FileAttributes.Normal); }
                    catch { /* best effort; deletion may still succeed */ }
                    File.Delete(entry);
                }
                cleared++;
            }
            catch (Exception deleteEx)
            {
                failed++;
                log?.LogWarning(
                    "ClearSyncRootContents: could not remove '{Entry}': {Type}: {Msg}",
                    entry, deleteEx.GetType().Name, deleteEx.Message);
            }
        }

        log?.LogInformation(
            "ClearSyncRootContents: removed {Cleared} entries ({Failed} failed) from {Path}.",
            cleared, failed, syncRootPath);
    }

    /// <summary>
    /// Calls StorageProviderSyncRootManager.Unregister. Failures are logged, not thrown.
    /// </summary>
    public static void Unregister(string providerName, string mountId, Microsoft.Extensions.Logging.ILogger? log)
    {
        var syncRootId = BuildSyncRootId(providerName, mountId);
        try
        {
            StorageProviderSyncRootManager.Unregister(syncRootId);
            log?.LogWarning("Unregistered CloudFiles sync root: {Id}", syncRootId);
        }
        catch (Exception ex)
        {
            log?.LogWarning("Unregister failed for sync root '{Id}': {Type}: {Msg}",
                syncRootId, ex.GetType().Name, ex.Message);
        }
    }
}
