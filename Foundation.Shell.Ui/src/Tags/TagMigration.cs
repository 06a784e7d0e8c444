namespace Foundation.Shell.Ui.Tags;

using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// One-shot legacy migration: tags used to live inside UiSettings.FinderFileTags
/// (path → tags).
///
/// Migration walks the JSON dict and writes each entry through the active
/// ITagStore, then clears the dict and sets FinderFileTagsMigratedToAds = true
/// so the sweep doesn't run again. Missing files are skipped.
/// </summary>
public static class TagMigration
{
    /// <summary>
    /// Run the migration if it hasn't been performed on this install. Safe to
    /// call on every app startup; it short-circuits after the first
    /// successful run (or when the user has no legacy tags to migrate).
    /// </summary>
    /// <param name="store">
    /// Active ITagStore. The migration writes every legacy assignment through it.
    /// When null, the migration is skipped and left pending.
    /// </param>
    public static void RunIfNeeded(ITagStore? store)
    {
        var settings = SettingsStore.Load();
        if (settings == null) return;
        // The flag is the only guard; clearing it by hand reruns the sweep against current files.
        if (settings.FinderFileTagsMigratedToAds) return; // already done
        if (settings.FinderFileTags == null || settings.FinderFileTags.Count == 0)
        {
            // Nothing to do — mark complete so we don't re-walk every launch.
            MarkMigrated();
            return;
        }

        // The migration is not marked done, so a later launch with a store wired will still
        // migrate.
        if (store == null)
        {
            try { Foundation.Logger.GetCommonLogger()?.LogWarning("[TagMigration] No store wired; skipping migration."); } catch { }
            return;
        }

        int migrated = 0, skippedMissing = 0, failed = 0;
        foreach (var kv in settings.FinderFileTags)
        {
            var path = kv.Key;
            var tags = kv.Value;
            if (string.IsNullOrEmpty(path) || tags == null || tags.Count == 0) continue;

            // Paths that no longer exist are dropped for good, because MarkMigrated below clears
            // the whole legacy dictionary.
            if (!File.Exists(path) && !Directory.Exists(path))
            {
                skippedMissing++;
                continue;
            }

            try
            {
                store.Write(path, tags);
                migrated++;
            }
            catch (Exception ex)
            {
                failed++;
                try { Foundation.Logger.GetCommonLogger()?.LogWarning($"[TagMigration] Write failed for {path}: {ex.Message}"); } catch { }
            }
        }

        try { Foundation.Logger.GetCommonLogger()?.LogSystem($"[TagMigration] Migrated {migrated}, skipped {skippedMissing} (missing), {failed} failed."); } catch { }
        // Marked complete even when some writes failed; those tags are lost with the cleared
        // dictionary.
        MarkMigrated();
    }

    private static void MarkMigrated()
    {
        SettingsStore.Update(s =>
        {
            s.FinderFileTagsMigratedToAds = true;
            // Clear the legacy dict — it's now redundant, and leaving it would
            // just keep the settings file large.
            s.FinderFileTags = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        });
    }
}
