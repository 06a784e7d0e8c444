using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using LibGit2Sharp;

namespace Foundation.Shell.Ui
{
    /// <summary>
    /// Per-repository cached status lookup. Keeps one LibGit2Sharp.Repository per repo root
    /// alive for the whole process and exposes a small lookup API the viewmodel can use without
    /// thinking about LibGit2Sharp's lifetime. A FileSystemWatcher on each repo's .git/ folder
    /// raises RepoChanged when index/HEAD changes (commit, stage, branch switch) so the browser
    /// can refresh the affected rows.
    /// </summary>
    public static class GitStatusService
    {
        /// <summary>
        /// Single global lock guarding the repository and repo-root caches, so we can't
        /// accidentally double-create a Repository for the same root.
        /// </summary>
        private static readonly object _lock = new();
        /// <summary>
        /// Keys are compared without case, so the same root written in two cases shares one
        /// Repository and one watcher.
        /// </summary>
        private static readonly Dictionary<string, RepoSlot> _repos = new(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Null results are cached as well, so a folder that is not in a repository is only looked
        /// up once. Nothing here ever clears this cache, so a repository created later under an
        /// already cached folder is not found.
        /// </summary>
        private static readonly Dictionary<string, string?> _rootLookup = new(StringComparer.OrdinalIgnoreCase);

        /// <summary>Raised when index/HEAD changes in the given repository root.</summary>
        public static event Action<string>? RepoChanged;

        /// <summary>
        /// Walks up from <paramref name="anyPath"/> until something with a .git/ folder is found
        /// and returns that directory's path (i.e. the repo root). Returns null when no Git
        /// repository is reachable.
        /// </summary>
        public static string? FindRepoRoot(string anyPath)
        {
            if (string.IsNullOrEmpty(anyPath)) return null;

            string normalized;
            try
            {
                // For a file path the search starts in its folder, so every file in one folder
                // shares the same cache key.
                string start = Directory.Exists(anyPath) ? anyPath : Path.GetDirectoryName(anyPath) ?? anyPath;
                normalized = start;
            }
            catch
            {
                normalized = anyPath;
            }

            string? cached;
            lock (_lock)
            {
                // The lock is released before Discover runs; two threads may both search the same
                // folder, which only repeats the work because the result is the same.
                if (_rootLookup.TryGetValue(normalized, out cached)) return cached;
            }

            string? result = null;
            try
            {
                string? found = Repository.Discover(normalized);
                if (!string.IsNullOrEmpty(found))
                {
                    // LibGit2Sharp.Repository.Discover returns the git directory — we want the
                    // working directory so the caller can hand us back a path that *is* the repo root.
                    string trimmed = found.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                    string? parent = Path.GetDirectoryName(trimmed);
                    using (Repository probe = new Repository(found))
                    {
                        string? wd = probe.Info.WorkingDirectory;
                        if (!string.IsNullOrEmpty(wd)) parent = wd.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                    }
                    if (!string.IsNullOrEmpty(parent)) result = parent;
                }
            }
            catch
            {
            }

            // Failures are cached too: an exception from Discover is stored as null just like "no
            // repository".
            lock (_lock)
            {
                _rootLookup[normalized] = result;
            }
            return result;
        }

        /// <summary>
        /// Returns the status badge for a single absolute path, or an empty string when the
        /// path is clean or has no status in the repository.
        /// </summary>
        public static (string Code, string? Tooltip) GetStatusForPath(string repoRoot, string absolutePath)
        {
            if (string.IsNullOrEmpty(repoRoot) || string.IsNullOrEmpty(absolutePath))
                return (string.Empty, null);

            IReadOnlyDictionary<string, (string, string?)> all =
                GetStatusesForDirectory(repoRoot, Path.GetDirectoryName(absolutePath) ?? repoRoot, new[] { absolutePath });
            return all.TryGetValue(absolutePath, out (string, string?) r) ? r : (string.Empty, null);
        }

        /// <summary>
        /// Bulk variant so the column doesn't issue one query per row — the directory's status
        /// payload is computed in a single <see cref="RepositoryStatus"/> sweep, then filtered
        /// down to the supplied paths. <paramref name="entryPaths"/> are the absolute paths the
        /// caller is currently rendering; entries for which no status exists are simply absent
        /// from the returned map.
        /// </summary>
        public static IReadOnlyDictionary<string, (string Code, string? Tooltip)> GetStatusesForDirectory(
            string repoRoot,
            string directoryPath,
            IReadOnlyList<string> entryPaths)
        {
            Dictionary<string, (string, string?)> result =
                new(StringComparer.OrdinalIgnoreCase);
            // Folder and file paths are not normalized, so a path with a trailing separator will
            // not match the keys that are built.
            if (string.IsNullOrEmpty(repoRoot) || entryPaths == null || entryPaths.Count == 0)
                return result;

            RepoSlot? slot = GetOrCreateSlot(repoRoot);
            if (slot == null) return result;

            // Compute the repo-relative form of the directory we're listing so RetrieveStatus
            // can use a path-spec instead of reading the whole tree.
            string? relDir = MakeRelativeForward(repoRoot, directoryPath);
            // Repository instances are not thread-safe; serialise access via the slot-local lock.
            lock (slot.QueryLock)
            {
                StatusOptions opts = new()
                {
                    IncludeIgnored = false,
                    IncludeUntracked = true,
                    RecurseUntrackedDirs = true,
                    DetectRenamesInWorkDir = true,
                    DetectRenamesInIndex = true
                };
                // An empty relDir means the listing is the repository root and the whole tree is
                // scanned. A null relDir, for a folder outside the root, also leaves the scan
                // unfiltered.
                if (!string.IsNullOrEmpty(relDir)) opts.PathSpec = new[] { relDir };

                // Materialise the status into a path-keyed map so the per-row lookups below
                // work on a snapshot.
                Dictionary<string, FileStatus> byPath =
                    new(StringComparer.OrdinalIgnoreCase);
                try
                {
                    // The path spec limits the scan to this folder, but files in nested folders
                    // still come back. That is what lets folder rows roll up their contents.
                    foreach (StatusEntry se in slot.Repo.RetrieveStatus(opts))
                    {
                        if (se.State == FileStatus.Unaltered || se.State == FileStatus.Nonexistent)
                            continue;
                        // Keys are built in the same absolute form as entryPaths, so the lookups
                        // below match directly.
                        string abs = Path.Combine(repoRoot, se.FilePath.Replace('/', Path.DirectorySeparatorChar));
                        byPath[abs] = se.State;
                    }
                }
                catch
                {
                    return result;
                }

                foreach (string path in entryPaths)
                {
                    if (string.IsNullOrEmpty(path)) continue;
                    // File rows: direct hit. Folder rows: aggregate any descendant status.
                    bool isDir;
                    // Directory.Exists runs on every row while the slot lock is held, so a slow
                    // disk holds up other queries on this repository.
                    try { isDir = Directory.Exists(path); } catch { isDir = false; }

                    if (!isDir)
                    {
                        if (byPath.TryGetValue(path, out FileStatus direct))
                        {
                            string c = CodeFor(direct);
                            if (!string.IsNullOrEmpty(c))
                                result[path] = (c, TooltipFor(direct));
                        }
                    }
                    else
                    {
                        // The separator at the end of the prefix stops "src" from matching "src2".
                        string prefix = path.TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
                        FileStatus agg = FileStatus.Unaltered;
                        int hits = 0;
                        foreach (KeyValuePair<string, FileStatus> kv in byPath)
                        {
                            if (kv.Key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                            {
                                // Combining the flags means the folder badge follows the same
                                // order of importance as a file badge. For example, a conflict
                                // anywhere below the folder shows "U".
                                agg |= kv.Value;
                                hits++;
                            }
                        }
                        if (hits > 0 && agg != FileStatus.Unaltered)
                        {
                            string c = CodeFor(agg);
                            if (!string.IsNullOrEmpty(c))
                                // The tooltip states that the badge reflects the folder's subtree, not the folder itself.
                                result[path] = (c, $"{hits} item(s) with changes");
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Runs <paramref name="action"/> against the cached repository for
        /// <paramref name="repoRoot"/> under the slot's query lock. Returns default when the
        /// repository can't be opened or the action throws.
        /// </summary>
        public static T? WithRepository<T>(string repoRoot, Func<IRepository, T> action)
        {
            if (string.IsNullOrEmpty(repoRoot) || action == null)
                return default;

            RepoSlot? slot = GetOrCreateSlot(repoRoot);
            if (slot == null) return default;

            lock (slot.QueryLock)
            {
                // Any exception from the action comes back as default(T), so callers cannot tell a
                // failure from a real default result.
                try { return action(slot.Repo); }
                catch { return default; }
            }
        }

        /// <summary>
        /// Returns the cached slot for a repo, opening it on first touch and attaching a
        /// FileSystemWatcher on .git/ that raises RepoChanged when the index or HEAD moves.
        /// </summary>
        private static RepoSlot? GetOrCreateSlot(string repoRoot)
        {
            lock (_lock)
            {
                if (_repos.TryGetValue(repoRoot, out RepoSlot? existing))
                    return existing;

                Repository repo;
                try { repo = new Repository(repoRoot); }
                catch { return null; }
                // A bare repository has no working tree, so status and diff cannot be computed;
                // null is returned and nothing is cached.
                if (repo.Info.IsBare) {
                    // No worktree -> nothing to show in the Git column.
                    repo.Dispose();
                    return null;
                }

                RepoSlot slot = new RepoSlot { Repo = repo };
                AttachWatcher(slot, repoRoot);
                // Bare repositories and repositories that fail to open are not stored, so every
                // later call tries to open them again.
                _repos[repoRoot] = slot;
                return slot;
            }
        }

        private static void AttachWatcher(RepoSlot slot, string repoRoot)
        {
            // .git/index is touched on every stage/unstage and every commit; .git/HEAD on
            // every branch switch. Watching both is enough without trying to track every
            // possible write inside .git/.
            string gitDir = Path.Combine(repoRoot, ".git");
            // If .git is a file (a worktree or submodule), no watcher is attached and RepoChanged
            // never fires for that repository.
            if (!Directory.Exists(gitDir)) return;

            FileSystemWatcher watcher = new FileSystemWatcher(gitDir)
            {
                NotifyFilter = NotifyFilters.FileName | NotifyFilters.Size | NotifyFilters.LastWrite | NotifyFilters.CreationTime,
                IncludeSubdirectories = false
            };

            bool Touched(string name)
            {
                return name == "index" || name == "HEAD";
            }

            void Fire(string changedName)
            {
                // Taking QueryLock here means the debounce waits behind any status query or diff
                // that is running.
                if (!Touched(changedName)) return;
                // Debounce: collapse a burst of writes into a single RepoChanged event.
                DateTime now = DateTime.UtcNow;
                bool trailing = false;
                lock (slot.QueryLock)
                {
                    // Events less than 250 ms after the last one that fired are folded into one
                    // trailing event raised 250 ms later.
                    if ((now - slot.LastFire).TotalMilliseconds < 250)
                    {
                        if (slot.TrailingScheduled) return;
                        slot.TrailingScheduled = true;
                        trailing = true;
                    }
                    else slot.LastFire = now;
                }
                if (trailing)
                {
                    Task.Delay(250).ContinueWith(_ =>
                    {
                        lock (slot.QueryLock)
                        {
                            slot.TrailingScheduled = false;
                            slot.LastFire = DateTime.UtcNow;
                        }
                        try { RepoChanged?.Invoke(repoRoot); }
                        catch { }
                    });
                    return;
                }
                // RepoChanged is raised on the watcher's thread pool thread, and handlers that
                // touch the UI have to marshal to the UI thread themselves.
                try { RepoChanged?.Invoke(repoRoot); }
                catch { }
            }

            watcher.Changed += (_, e) => Fire(Path.GetFileName(e.Name ?? string.Empty));
            watcher.Created += (_, e) => Fire(Path.GetFileName(e.Name ?? string.Empty));
            watcher.Renamed += (_, e) => Fire(Path.GetFileName(e.Name ?? string.Empty));

            // If watching fails, the slot stays cached with no watcher, and that repository never
            // raises RepoChanged.
            try { watcher.EnableRaisingEvents = true; }
            catch { watcher.Dispose(); return; }
            slot.Watcher = watcher;
        }

        /// <summary>
        /// Strips the repo root from an absolute path and converts backslashes to forward
        /// slashes so it can be passed directly as a LibGit2Sharp path-spec.
        /// </summary>
        private static string? MakeRelativeForward(string baseDir, string targetDir)
        {
            if (string.IsNullOrEmpty(baseDir) || string.IsNullOrEmpty(targetDir)) return null;
            string normBase = baseDir.TrimEnd('\\', '/');
            string normTarget = targetDir.TrimEnd('\\', '/');

            if (string.Equals(normBase, normTarget, StringComparison.OrdinalIgnoreCase))
                return string.Empty;

            string baseAsPrefix = normBase + Path.DirectorySeparatorChar;
            if (!normTarget.StartsWith(baseAsPrefix, StringComparison.OrdinalIgnoreCase))
                return null;
            return normTarget.Substring(baseAsPrefix.Length).Replace('\\', '/');
        }

        /// <summary>
        /// Maps a LibGit2Sharp.FileStatus to a one-letter badge code. Precedence: conflict
        /// beats staged beats untracked beats deleted beats renamed beats modified; clean
        /// gives an empty result (no badge).
        /// </summary>
        private static string CodeFor(FileStatus s)
        {
            // The first matching check wins. A staged add that is also changed in the working tree
            // shows "A", not "M".
            if (s.HasFlag(FileStatus.Conflicted)) return "U";
            if (s.HasFlag(FileStatus.NewInIndex) || s.HasFlag(FileStatus.ModifiedInIndex) ||
                s.HasFlag(FileStatus.DeletedFromIndex) || s.HasFlag(FileStatus.RenamedInIndex) ||
                s.HasFlag(FileStatus.TypeChangeInIndex))
            {
                if (s.HasFlag(FileStatus.NewInIndex)) return "A";
                if (s.HasFlag(FileStatus.DeletedFromIndex)) return "D";
                if (s.HasFlag(FileStatus.RenamedInIndex)) return "R";
                return "M";
            }
            if (s.HasFlag(FileStatus.NewInWorkdir)) return "?";
            if (s.HasFlag(FileStatus.DeletedFromWorkdir)) return "D";
            if (s.HasFlag(FileStatus.RenamedInWorkdir)) return "R";
            if (s.HasFlag(FileStatus.ModifiedInWorkdir) || s.HasFlag(FileStatus.TypeChangeInWorkdir)) return "M";
            return string.Empty;   // clean
        }

        private static string? TooltipFor(FileStatus s)
        {
            var bits = new List<string>();
            if (s.HasFlag(FileStatus.Conflicted)) bits.Add("Conflicted (merge)");
            if (s.HasFlag(FileStatus.NewInIndex)) bits.Add("Staged: added");
            if (s.HasFlag(FileStatus.ModifiedInIndex)) bits.Add("Staged: modified");
            if (s.HasFlag(FileStatus.DeletedFromIndex)) bits.Add("Staged: deleted");
            if (s.HasFlag(FileStatus.RenamedInIndex)) bits.Add("Staged: renamed");
            if (s.HasFlag(FileStatus.TypeChangeInIndex)) bits.Add("Staged: type change");
            if (s.HasFlag(FileStatus.NewInWorkdir)) bits.Add("Untracked");
            if (s.HasFlag(FileStatus.ModifiedInWorkdir)) bits.Add("Modified");
            if (s.HasFlag(FileStatus.DeletedFromWorkdir)) bits.Add("Deleted");
            if (s.HasFlag(FileStatus.RenamedInWorkdir)) bits.Add("Renamed");
            if (s.HasFlag(FileStatus.TypeChangeInWorkdir)) bits.Add("Type changed");
            // Every flag that is set is listed, one per line, while the badge shows only one code.
            return bits.Count == 0 ? null : string.Join("\n", bits);
        }

        /// <summary>One Repository handle per repo root, kept alive for the entire process.</summary>
        private sealed class RepoSlot
        {
            /// <summary>
            /// LibGit2Sharp Repository objects aren't safe to share between threads, so every
            /// query against <see cref="Repo"/> takes this lock. Per-slot so unrelated repos can
            /// still proceed concurrently.
            /// </summary>
            public readonly object QueryLock = new();
            public Repository Repo = null!;
            public FileSystemWatcher? Watcher;
            public DateTime LastFire = DateTime.MinValue;
            public bool TrailingScheduled;
        }
    }
}
