/*
 * Keeps the sidebar favourites inside the persisted UI settings. Reads load the settings and
 * return copies, and every write is a lambda handed to SettingsBus.UpdateAndNotify that returns
 * true when it changed the list. Paths are compared case-insensitively everywhere, so "C:\Work"
 * and "c:\work" count as one favourite. SeedDefaultsIfEmpty fills an empty list, Add, Remove and
 * Rename edit one entry, and ReplaceAll swaps the whole list after FavouritesListsEqual checks it
 * entry by entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Foundation.Shell.Ui
{
    /// <summary>
    /// Reads and edits the Finder sidebar's favourite folders, which
    /// live in the persisted UI settings. Every mutation goes through
    /// <see cref="SettingsBus.UpdateAndNotify"/> so listeners refresh
    /// only when something actually changed.
    /// </summary>
    public static class FavoritesService
    {
        /// <summary>
        /// Glyph that Add uses when the caller passes a null or empty glyph.
        /// </summary>
        public const string DefaultFolderGlyph = "/Assets/Finder/folders/folder.png";

        /// <summary>
        /// Populate the well-known user folders on first run. Folders
        /// the OS can't resolve are skipped.
        /// </summary>
        public static void SeedDefaultsIfEmpty()
        {
            UiSettings settings = SettingsStore.Load();
            // A cheap check before the folder lookups. The same test runs again inside the update
            // lambda, which is the one that decides.
            if (settings?.FinderFavorites != null && settings.FinderFavorites.Count > 0)
                return;

            string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            string desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            string documents = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            // Downloads is built from the home path. An empty home leaves it empty, so AddDefault
            // skips it.
            string downloads = string.IsNullOrEmpty(home) ? string.Empty : Path.Combine(home, "Downloads");
            string pictures = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);

            var defaults = new List<FinderFavorite>();

            // Environment.GetFolderPath returns an empty string for a folder it can't resolve, and
            // this check drops such entries.
            void AddDefault(string path, string label, string glyphPath)
            {
                if (!string.IsNullOrEmpty(path))
                    defaults.Add(new FinderFavorite { Path = path, DisplayName = label, Glyph = glyphPath });
            }

            AddDefault(home, "Home", "/Assets/Finder/sidebar/home.png");
            AddDefault(desktop, "Desktop", "/Assets/Finder/sidebar/desktop.png");
            AddDefault(documents, "Documents", "/Assets/Finder/sidebar/documents.png");
            AddDefault(downloads, "Downloads", "/Assets/Finder/sidebar/downloads.png");
            AddDefault(pictures, "Pictures", "/Assets/Finder/sidebar/pictures.png");

            SettingsBus.UpdateAndNotify(s =>
            {
                // Another writer may have seeded in the meantime.
                if (s.FinderFavorites != null && s.FinderFavorites.Count > 0)
                    return false;
                s.FinderFavorites = defaults;
                // If every lookup failed, the list becomes empty and false is returned, so no
                // listener is told.
                return defaults.Count > 0;
            });
        }

        /// <summary>Snapshot copy — callers may mutate it freely.</summary>
        public static List<FinderFavorite> GetAll()
        {
            // A null settings object or list gives an empty list. Null entries are dropped, and
            // the rest are copied so edits by the caller never reach the settings.
            return CopyOf(SettingsStore.Load()?.FinderFavorites);
        }

        public static bool Contains(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;

            UiSettings settings = SettingsStore.Load();
            if (settings?.FinderFavorites == null)
                return false;

            return settings.FinderFavorites.Any(f =>
                f != null && string.Equals(f.Path, path, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Append a favourite. Returns false when the path is blank or
        /// already present (case-insensitive).
        /// </summary>
        public static bool Add(string path, string? displayName = null, string? glyph = null)
        {
            // Whitespace-only paths are rejected here. Contains and Remove reject only null or
            // empty paths.
            if (string.IsNullOrWhiteSpace(path))
                return false;

            // The lambda reports its outcome through this captured flag, because its own return
            // value goes to UpdateAndNotify.
            bool added = false;
            SettingsBus.UpdateAndNotify(s =>
            {
                // The list is created lazily, so the first Add on fresh settings works.
                s.FinderFavorites ??= new List<FinderFavorite>();

                if (s.FinderFavorites.Any(f =>
                        f != null && string.Equals(f.Path, path, StringComparison.OrdinalIgnoreCase)))
                    return false;

                s.FinderFavorites.Add(new FinderFavorite
                {
                    Path = path,
                    DisplayName = string.IsNullOrWhiteSpace(displayName) ? DeriveDisplayName(path) : displayName,
                    Glyph = string.IsNullOrEmpty(glyph) ? DefaultFolderGlyph : glyph,
                });
                added = true;
                return true;
            });
            return added;
        }

        public static void Remove(string path)
        {
            if (string.IsNullOrEmpty(path))
                return;

            SettingsBus.UpdateAndNotify(s =>
            {
                if (s.FinderFavorites == null)
                    return false;

                int before = s.FinderFavorites.Count;
                s.FinderFavorites.RemoveAll(f =>
                    f != null && string.Equals(f.Path, path, StringComparison.OrdinalIgnoreCase));
                // RemoveAll drops every entry that matches, including entries that differ only in
                // case. The count comparison decides whether listeners are notified.
                return s.FinderFavorites.Count != before;
            });
        }

        public static void Rename(string path, string newDisplayName)
        {
            if (string.IsNullOrEmpty(path) || string.IsNullOrWhiteSpace(newDisplayName))
                return;

            SettingsBus.UpdateAndNotify(s =>
            {
                if (s.FinderFavorites == null)
                    return false;

                FinderFavorite? match = s.FinderFavorites.FirstOrDefault(f =>
                    f != null && string.Equals(f.Path, path, StringComparison.OrdinalIgnoreCase));
                if (match == null)
                    return false;
                // The name comparison is ordinal, so a case-only rename such as "docs" to "Docs"
                // counts as a change. Only the first entry with a matching path is renamed.
                if (string.Equals(match.DisplayName, newDisplayName, StringComparison.Ordinal))
                    return false;

                match.DisplayName = newDisplayName;
                return true;
            });
        }

        /// <summary>
        /// Replace the whole list (e.g. after a drag-reorder). Blank
        /// entries are dropped and the rest are copied so the caller's
        /// objects never end up inside the settings graph.
        /// </summary>
        public static void ReplaceAll(IEnumerable<FinderFavorite> snapshot)
        {
            SettingsBus.UpdateAndNotify(s =>
            {
                // A null snapshot becomes an empty list, so ReplaceAll(null) clears the
                // favourites. Entries with a blank path are dropped, but duplicate paths are kept.
                List<FinderFavorite> next = (snapshot ?? Enumerable.Empty<FinderFavorite>())
                    .Where(f => f != null && !string.IsNullOrWhiteSpace(f.Path))
                    .Select(f => new FinderFavorite { Path = f.Path, DisplayName = f.DisplayName, Glyph = f.Glyph })
                    .ToList();

                // Listeners are not notified when the new list equals the stored one, for example
                // when a drag ends in the same order.
                if (FavouritesListsEqual(s.FinderFavorites, next))
                    return false;

                s.FinderFavorites = next;
                return true;
            });
        }

        private static List<FinderFavorite> CopyOf(List<FinderFavorite>? source)
        {
            if (source == null)
                return new List<FinderFavorite>();

            return source
                .Where(f => f != null)
                .Select(f => new FinderFavorite { Path = f.Path, DisplayName = f.DisplayName, Glyph = f.Glyph })
                .ToList();
        }

        private static string DeriveDisplayName(string path)
        {
            if (string.IsNullOrEmpty(path))
                return path;

            try
            {
                // Trailing separators are trimmed first so GetFileName returns the last segment.
                // "C:\Work\Reports\" becomes "C:\Work\Reports", then "Reports". "C:\" becomes
                // "C:", which has no file name, so the trimmed "C:" is returned.
                string trimmed = path.TrimEnd('\\', '/');
                string name = Path.GetFileName(trimmed);
                return string.IsNullOrEmpty(name) ? trimmed : name;
            }
            catch
            {
                return path;
            }
        }

        private static bool FavouritesListsEqual(List<FinderFavorite>? a, List<FinderFavorite>? b)
        {
            // This also covers both lists being null.
            if (ReferenceEquals(a, b))
                return true;
            if (a == null || b == null)
                return false;
            if (a.Count != b.Count)
                return false;

            // The comparison follows order, so any reorder counts as a change. Paths are compared
            // case-insensitively but names and glyphs ordinally, so a snapshot that only changes
            // the case of a path counts as equal and is not stored.
            for (int i = 0; i < a.Count; i++)
            {
                FinderFavorite left = a[i];
                FinderFavorite right = b[i];
                if (left == null && right == null)
                    continue;
                if (left == null || right == null)
                    return false;
                if (!string.Equals(left.Path, right.Path, StringComparison.OrdinalIgnoreCase))
                    return false;
                if (!string.Equals(left.DisplayName, right.DisplayName, StringComparison.Ordinal))
                    return false;
                if (!string.Equals(left.Glyph, right.Glyph, StringComparison.Ordinal))
                    return false;
            }
            return true;
        }
    }
}
