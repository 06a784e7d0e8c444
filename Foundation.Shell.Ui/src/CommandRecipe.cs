using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace Foundation.Shell.Ui
{
    /// <summary>A preset external conversion/transform command, surfaced in the column right-click
    /// "Convert" submenu (context‑sensitive by extension + tool availability).
    /// Picking one pre‑fills the type bar with the expanded command — nothing runs until the
    /// user reviews/edits and presses Enter. All presets use ffmpeg and/or ImageMagick; if the
    /// tool isn't on PATH the submenu hides that entry entirely rather than faulting at runtime.</summary>
    public sealed class CommandRecipe
    {
        /// <summary>Display label in the context menu.</summary>
        public string Name { get; init; } = string.Empty;

        /// <summary>The tool this recipe requires on PATH (e.g. "ffmpeg" or "magick"); gates visibility.</summary>
        public string Tool { get; init; } = string.Empty;

        /// <summary>File extensions this recipe applies to (lowercase, no dot).</summary>
        public string[] Extensions { get; init; } = Array.Empty<string>();

        /// <summary>Template expanded with <see cref="CommandTemplate.Expand"/> into the type bar.
        /// Uses tokens such as <c>{file}</c>, <c>{filestem}</c> and <c>{dir}</c>.</summary>
        public string Template { get; init; } = string.Empty;

        /// <summary>The full preset catalog.</summary>
        public static readonly IReadOnlyList<CommandRecipe> All = new[]
        {
            // ── ffmpeg (video/audio) ──
            new CommandRecipe { Name = "Extract frames (fps=1)…",
                Tool = "ffmpeg", Extensions = new[] { "mp4","mkv","mov","avi","webm","m4v","wmv","flv" },
                Template = "ffmpeg -i {file} -vf fps=1 \"{dir}/{filestem}_%04d.png\"" },

            new CommandRecipe { Name = "Re-encode H.264 (crf 23)…",
                Tool = "ffmpeg", Extensions = new[] { "mp4","mkv","mov","avi","webm","m4v","wmv","flv" },
                Template = "ffmpeg -i {file} -c:v libx264 -crf 23 -preset medium -c:a aac \"{dir}/{filestem}_h264.mp4\"" },

            new CommandRecipe { Name = "Make GIF (10fps, 480w)…",
                Tool = "ffmpeg", Extensions = new[] { "mp4","mkv","mov","avi","webm","m4v","wmv","flv" },
                Template = "ffmpeg -i {file} -vf \"fps=10,scale=480:-1:flags=lanczos\" \"{dir}/{filestem}.gif\"" },

            new CommandRecipe { Name = "Trim clip (00:00:00 → 00:00:10)…",
                Tool = "ffmpeg", Extensions = new[] { "mp4","mkv","mov","avi","webm","m4v","wmv","flv" },
                Template = "ffmpeg -ss 00:00:00 -to 00:00:10 -i {file} -c copy \"{dir}/{filestem}_clip.mp4\"" },

            new CommandRecipe { Name = "Extract audio (MP3)…",
                Tool = "ffmpeg", Extensions = new[] { "mp4","mkv","mov","avi","webm","m4v","wmv","flv" },
                Template = "ffmpeg -i {file} -vn -c:a libmp3lame -q:a 2 \"{dir}/{filestem}.mp3\"" },

            new CommandRecipe { Name = "Convert to MP3 (q2)…",
                Tool = "ffmpeg", Extensions = new[] { "wav","flac","m4a","aac","ogg","opus","wma","mp3" },
                Template = "ffmpeg -i {file} -c:a libmp3lame -q:a 2 \"{dir}/{filestem}_q2.mp3\"" },

            // ── ImageMagick (raster) ──
            new CommandRecipe { Name = "Convert to PNG…",
                Tool = "magick", Extensions = new[] { "jpg","jpeg","gif","bmp","tif","tiff","webp","heic","avif","png" },
                Template = "magick {file} \"{dir}/{filestem}_conv.png\"" },

            new CommandRecipe { Name = "Convert to JPG (q90)…",
                Tool = "magick", Extensions = new[] { "png","gif","bmp","tif","tiff","webp","heic","avif","jpg","jpeg" },
                Template = "magick {file} -quality 90 \"{dir}/{filestem}_q90.jpg\"" },

            new CommandRecipe { Name = "Resize (1024 wide)…",
                Tool = "magick", Extensions = new[] { "png","jpg","jpeg","gif","bmp","tif","tiff","webp","heic","avif" },
                Template = "magick {file} -resize 1024x \"{dir}/{filestem}_1024.png\"" },

            new CommandRecipe { Name = "Thumbnail (256×256)…",
                Tool = "magick", Extensions = new[] { "png","jpg","jpeg","gif","bmp","tif","tiff","webp","heic","avif" },
                Template = "magick {file} -thumbnail 256x256 \"{dir}/{filestem}_thumb.png\"" },

            new CommandRecipe { Name = "Convert to WebP (q80)…",
                Tool = "magick", Extensions = new[] { "png","jpg","jpeg","gif","bmp","tif","tiff","heic","avif" },
                Template = "magick {file} -quality 80 \"{dir}/{filestem}.webp\"" },
        };
    }

    /// <summary>Locates tools on PATH for the Convert submenu — a recipe whose tool isn't resolvable
    /// is hidden rather than greyed out. Cached after first check — PATH probing is a few file
    /// stats but the submenu is rebuilt on every right-click.</summary>
    public static class ToolDetection
    {
        /// <summary>
        /// The key is the tool name, compared without case. Once a result is cached, PATH changes
        /// later in the session are not seen.
        /// </summary>
        private static readonly System.Collections.Concurrent.ConcurrentDictionary<string, bool> _cache
            = new(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// GetOrAdd may run FindOnPath more than once under a race, but every run gives the same
        /// kind of answer, so the one that is kept does not matter.
        /// </summary>
        public static bool IsAvailable(string exe)
            => _cache.GetOrAdd(exe, FindOnPath);

        private static bool FindOnPath(string exe)
        {
            if (string.IsNullOrWhiteSpace(exe)) return false;
            try
            {
                var path = Environment.GetEnvironmentVariable("PATH") ?? string.Empty;
                foreach (var dir in path.Split(Path.PathSeparator, StringSplitOptions.RemoveEmptyEntries))
                {
                    // PATH entries may be quoted or padded, and Path.Combine needs the bare
                    // folder.
                    var d = dir.Trim().Trim('"'); if (d.Length == 0) continue;
                    try
                    {
                        // Tries "name.exe" first, then the bare name, so a name that already has
                        // its extension still matches.
                        if (File.Exists(Path.Combine(d, exe + ".exe")) ||
                            File.Exists(Path.Combine(d, exe)))
                            return true;
                    }
                    catch { }
                }
            }
            catch { }
            return false;
        }
    }

    /// <summary>Builds and applies the column right-click "Convert" submenu — recipes for the row's
    /// extension, prefilling the type bar. Context‑sensitive: entries whose
    /// tool isn't on PATH (ffmpeg, ImageMagick) are omitted entirely.</summary>
    public static class RecipeMenu
    {
        /// <summary>Matching recipes for a row, by extension and tool availability.</summary>
        public static IReadOnlyList<CommandRecipe> MatchesFor(DirEntryRow row)
        {
            // Directories, the ".." parent row and rows with no name never get recipes.
            if (row == null || row.IsDirectory || row.Name == ".." || string.IsNullOrEmpty(row.Name))
                return Array.Empty<CommandRecipe>();

            string ext;
            // ext is lowercase with no dot, as Extensions expects: "Clip.MP4" becomes "mp4". A
            // name with invalid path characters yields no recipes.
            try { ext = Path.GetExtension(row.Name).TrimStart('.').ToLowerInvariant(); }
            catch { return Array.Empty<CommandRecipe>(); }

            // A file with no extension, such as "Makefile", matches no recipe.
            if (ext.Length == 0) return Array.Empty<CommandRecipe>();

            // The extension test runs before the tool lookup, so PATH is probed only for tools of
            // recipes that could apply.
            return CommandRecipe.All
                .Where(r => r.Extensions.Contains(ext) && ToolDetection.IsAvailable(r.Tool))
                .ToList();
        }

        /// <summary>True if <paramref name="row"/> has at least one available recipe.</summary>
        public static bool HasAny(DirEntryRow row) => MatchesFor(row).Count > 0;

        /// <summary>Asks which recipe to run, then pre-fills the type bar with the expanded
        /// command — review/edit/Enter to run (never runs unseen).</summary>
        public static void PickAndPrefill(Window owner, DirEntryRow row,
                                          Func<CommandContext> contextFactory, CommandBar bar)
        {
            var matches = MatchesFor(row);
            if (matches.Count == 0)
            {
                // Defensive: if invoked anyway (e.g. tool just disappeared), say so instead of
                // silently doing nothing.
                MessageBox.Show(owner, "No conversion recipes for this file type.",
                                "Convert", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            var idx = ListPickerWindow.Pick(owner, "Convert — pick a recipe",
                                            matches.Select(r => r.Name).ToList());
            // A negative index means the picker was dismissed. The upper check also guards against
            // out-of-range results.
            if (idx < 0 || idx >= matches.Count) return;

            var command = CommandTemplate.Expand(matches[idx].Template, contextFactory?.Invoke());
            bar?.Prefill(command);
        }

        /// <summary>Populates an existing "Convert" top-level MenuItem in the row context menu
        /// with the row's matching recipes (one direct-fill click each — no second-level submenu).
        /// When no recipe matches, leaves a single disabled "No recipes…" placeholder so the user
        /// still sees the menu has a Convert category, just nothing in it for this file type.</summary>
        public static void Populate(MenuItem parent, DirEntryRow row,
                                    Func<CommandContext> contextFactory, CommandBar bar)
        {
            if (parent == null) return;

            // Items present before the refill are removed afterwards, so stale entries from an
            // earlier opening of the same menu don't accumulate.
            var count = parent.Items.Count;
            var matches = MatchesFor(row);
            if (matches.Count == 0)
            {
                var empty = new MenuItem { Header = "No recipes for this file type", IsEnabled = false };
                parent.Items.Add(empty);
            }
            else
            {
                foreach (var rcp in matches)
                {
                    // Each handler binds its own recipe. The context is fetched at click time, so
                    // it reflects the selection then, not when the menu was built.
                    var captured = rcp;
                    var sub = new MenuItem { Header = rcp.Name };
                    sub.Click += (_, _) =>
                    {
                        var command = CommandTemplate.Expand(captured.Template, contextFactory?.Invoke());
                        bar?.Prefill(command);
                    };
                    parent.Items.Add(sub);
                }
            }

            // Always index 0, because each removal shifts the remaining old items down.
            for (int i = 0; i < count; i++) parent.Items.RemoveAt(0);
        }
    }
}
