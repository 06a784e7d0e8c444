using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Foundation.AI.MarkItDown;
using Foundation.AI.Rag;

namespace Foundation.Shell.Ui.Search
{
    /// <summary>
    /// Walks a folder, converts each file to Markdown, stores it in the FTS index, and — when an <see
    /// cref="IRagService"/> is provided — also embeds it into the semantic (vector) collection so the
    /// search popup can pull results by *meaning* as well as by keyword. Idempotent / incremental: a
    /// file whose size and last-write time match the stored copy (and that has already been embedded)
    /// is skipped, so re-running only re-does what changed.
    /// </summary>
    public sealed class SearchIndexer
    {
        // Safety cap: skip absurdly large files outright (their conversion would be both slow and
        // probably useless for full-text search / embedding).
        private const long MaxFileSizeBytes = 16L * 1024 * 1024; // 16 MB

        // Vendored / build / VCS / system folders that are noise for "find the thing I named" search.
        private static readonly HashSet<string> SkipDirectories = new(StringComparer.OrdinalIgnoreCase)
        {
            "node_modules", ".git", ".svn", ".hg", "bin", "obj", "build", "dist", "out",
            "$RECYCLE.BIN", "System Volume Information", ".gradle", ".idea", ".vs", ".vscode",
            "__pycache__", ".pytest_cache", "Library", "DerivedData"
        };

        // Compiled / packaged binaries — they convert to garbage and bloat the index, so they are never
        // converted or indexed.
        private static readonly HashSet<string> SkipExtensions = new(StringComparer.OrdinalIgnoreCase)
        {
            ".exe", ".dll", ".pdb", ".so", ".dylib", ".obj", ".o", ".lib", ".a", ".bin", ".dat",
            ".pak", ".tar", ".gz", ".7z", ".rar", ".iso", ".vhd", ".vmdk", ".woff", ".woff2", ".ttf",
            ".otf", ".eot", ".class", ".jar", ".pyc", ".pyo"
        };

        /// <summary>
        /// Per-file result; IndexFolderAsync tallies each one into the matching Progress counter,
        /// and any value it does not list counts as Failed.
        /// </summary>
        public enum FileOutcome { Indexed, Skipped, Unchanged, Failed }

        /// <summary>Throttled progress payload reported from the background indexing pass.</summary>
        public sealed class Progress
        {
            /// <summary>
            /// FilesScanned counts every non-directory entry met, so it equals the sum of the four
            /// outcome counters.
            /// </summary>
            public int FilesScanned { get; init; }
            public int FilesIndexed { get; init; }
            public int FilesSkipped { get; init; }
            public int FilesUnchanged { get; init; }
            public int FilesFailed { get; init; }
            /// <summary>
            /// Path of the file being processed when the report was made; empty on the final
            /// report.
            /// </summary>
            public string Current { get; init; }
        }

        private readonly SearchIndex _index;
        private readonly IMarkItDown _markItDown;
        private readonly IRagService? _rag;
        private readonly string _semanticCollection;

        /// <param name="rag">Optional semantic layer. When supplied, indexing also embeds each file into
        /// <paramref name="semanticCollection"/>; when <c>null</c> only the keyword (FTS5) index is kept.</param>
        public SearchIndexer(SearchIndex index, IMarkItDown markItDown, IRagService? rag = null,
            string semanticCollection = "shell-content")
        {
            // Index and converter are required; the semantic layer stays optional and may be null.
            _index = index ?? throw new ArgumentNullException(nameof(index));
            _markItDown = markItDown ?? throw new ArgumentNullException(nameof(markItDown));
            _rag = rag;
            _semanticCollection = semanticCollection;
        }

        /// <summary>
        /// Full incremental pass over <paramref name="rootPath"/>. Iterative walk so deep trees can't
        /// blow the stack. <paramref name="progress"/> is throttled to at most one report every 200 ms
        /// while the tree is being walked, to keep the background loop free of UI thrash.
        /// </summary>
        public async Task IndexFolderAsync(string rootPath, IProgress<Progress>? progress, CancellationToken ct = default)
        {
            if (string.IsNullOrEmpty(rootPath) || !Directory.Exists(rootPath))
                throw new ArgumentException("Root path must be an existing directory.", nameof(rootPath));

            // Counters and the throttle clock are captured by Report and mutated only from the
            // single walker task, so no locking is needed.
            int scanned = 0, indexed = 0, skipped = 0, unchanged = 0, failed = 0;
            // MinValue makes the very first call always report, since the elapsed time is huge.
            var lastReport = DateTime.MinValue;

            void Report(string current)
            {
                var now = DateTime.UtcNow;
                // When progress is null this check never returns early, but the Report call below
                // is then a no-op anyway.
                if ((now - lastReport).TotalMilliseconds < 200 && progress is not null) return;
                lastReport = now;
                progress?.Report(new Progress
                {
                    FilesScanned = scanned,
                    FilesIndexed = indexed,
                    FilesSkipped = skipped,
                    FilesUnchanged = unchanged,
                    FilesFailed = failed,
                    Current = current
                });
            }

            // The walk runs on a pool thread so file conversion and embedding never block the
            // caller's (UI) thread.
            await Task.Run(async () =>
            {
                var stack = new Stack<string>();
                // Explicit stack instead of recursion; order is depth-first, with children visited
                // in reverse enumeration order.
                stack.Push(rootPath);

                while (stack.Count > 0)
                {
                    // Cancellation ends the walk quietly rather than throwing; the final totals
                    // report still runs afterwards.
                    if (ct.IsCancellationRequested) break;
                    string dir = stack.Pop();

                    IEnumerable<string> entries;
                    // Unreadable directories (access denied, removed mid-walk) are skipped without
                    // counting anything.
                    try { entries = Directory.EnumerateFileSystemEntries(dir); }
                    catch { continue; }

                    foreach (var entry in entries)
                    {
                        if (ct.IsCancellationRequested) break;

                        FileAttributes attrs;
                        // An entry can vanish between enumeration and this call; it is then
                        // ignored and not counted as scanned.
                        try { attrs = File.GetAttributes(entry); }
                        catch { continue; }

                        if ((attrs & FileAttributes.Directory) != 0)
                        {
                            // Reparse-point directories are never followed, so a junction pointing
                            // back up the tree cannot loop the walk.
                            if ((attrs & FileAttributes.ReparsePoint) != 0) continue; // no junction loops
                            string name = Path.GetFileName(entry);
                            // Matched by bare folder name at any depth, case-insensitively; e.g.
                            // every "bin" folder is skipped, not only the top one.
                            if (SkipDirectories.Contains(name)) continue;
                            stack.Push(entry);
                        }
                        else
                        {
                            scanned++;
                            // Reported before processing, so Current names the file being worked
                            // on, not the last one finished.
                            Report(entry);
                            FileOutcome outcome;
                            // Cancellation must propagate to stop the pass; any other exception
                            // counts the file as Failed and the walk continues.
                            try { outcome = await ProcessFileAsync(entry, ct).ConfigureAwait(false); }
                            catch (OperationCanceledException) { throw; }
                            catch { outcome = FileOutcome.Failed; }

                            switch (outcome)
                            {
                                case FileOutcome.Indexed: indexed++; break;
                                case FileOutcome.Skipped: skipped++; break;
                                case FileOutcome.Unchanged: unchanged++; break;
                                default: failed++; break;
                            }
                        }
                    }
                }
            }, ct).ConfigureAwait(false);

            // Final report reflects the committed totals regardless of throttling.
            progress?.Report(new Progress
            {
                FilesScanned = scanned,
                FilesIndexed = indexed,
                FilesSkipped = skipped,
                FilesUnchanged = unchanged,
                FilesFailed = failed,
                Current = string.Empty
            });
        }

        /// <summary>Drops a deleted file from the keyword index and (if wired) the semantic collection.</summary>
        public async Task RemoveAsync(string path, CancellationToken ct)
        {
            // Null or empty path is a silent no-op.
            if (string.IsNullOrEmpty(path)) return;
            // Both removals are best-effort and independent, so a keyword-index failure does not
            // stop the semantic removal.
            try { _index.Delete(path); } catch { /* index may be briefly busy */ }
            if (_rag is not null)
            {
                try { await _rag.RemoveDocumentAsync(_semanticCollection, path, ct); }
                catch { /* nothing embedded, or store unavailable */ }
            }
        }

        /// <summary>
        /// Handles a single on-disk file. Returns <see cref="FileOutcome.Unchanged"/> if the stored copy
        /// has the same size+mtime (and, when embedding is enabled, is already embedded — so a file
        /// indexed by an older keyword-only build still gets embedded now that embedding arrived);
        /// otherwise converts, (re)embeds, re-stores, and returns <see cref="FileOutcome.Indexed"/>.
        /// </summary>
        public async Task<FileOutcome> ProcessFileAsync(string path, CancellationToken ct)
        {
            // Returns Failed rather than throwing, so callers can treat every path uniformly.
            if (string.IsNullOrEmpty(path)) return FileOutcome.Failed;

            string ext = Path.GetExtension(path);
            // Extension check comes before any disk access, so skipped binaries cost no I/O.
            if (SkipExtensions.Contains(ext)) return FileOutcome.Skipped;

            FileInfo fi;
            try { fi = new FileInfo(path); }
            catch { return FileOutcome.Failed; }

            if (!fi.Exists) return FileOutcome.Failed;
            // Files over 16 MB (16 × 1024 × 1024 = 16,777,216 bytes) are skipped before
            // conversion; such a file gets no keyword row.
            if (fi.Length > MaxFileSizeBytes) return FileOutcome.Skipped;

            SearchIndex.DocMeta? prior = null;
            // A metadata lookup failure falls through to a full re-index rather than failing the
            // file.
            try { prior = _index.TryGetMeta(path); } catch { /* treat as not indexed */ }

            // Change detection uses exact size and last-write ticks only; a content edit that
            // keeps both leaves the file Unchanged.
            if (prior is not null && prior.SizeBytes == fi.Length &&
                prior.ModifiedUtcTicks == fi.LastWriteTimeUtc.Ticks)
            {
                // If semantic indexing is on, an unchanged file still needs embedding the first time it
                // is met again — otherwise upgrading from keyword-only to semantic search would leave
                // every previously-indexed file that nobody edits forever unembedded.
                if (_rag is null || prior.Embedded) return FileOutcome.Unchanged;
            }

            // Stays empty when conversion fails or returns null, but the file still gets a keyword
            // row below.
            string content = string.Empty;
            try
            {
                var conv = await _markItDown.ConvertFileAsync(path, ct).ConfigureAwait(false);
                content = conv?.Markdown ?? string.Empty;
            }
            catch (OperationCanceledException) { throw; }
            catch
            {
                // No converter for this type, or the file is malformed. Empty content still produces an
                // FTS5-searchable row keeping name, path, extension etc., so the file stays findable by
                // name and is not re-converted on every pass.
            }

            // Stays false unless embedding succeeds here, so a failed embed is retried on the next
            // pass because the Unchanged shortcut checks Embedded.
            bool embedded = false;
            if (_rag is not null)
            {
                // Changed file: drop its stale chunks first so updated content replaces, not duplicates.
                if (prior is not null && prior.Embedded)
                {
                    try { await _rag.RemoveDocumentAsync(_semanticCollection, path, ct); }
                    catch (OperationCanceledException) { throw; }
                    catch { /* nothing to remove, or store unavailable */ }
                }

                // Nothing to embed if conversion produced no text (binary, empty, or converter gap) —
                // a document is a unit of retrieval, so it only embeds when it has content.
                if (!string.IsNullOrEmpty(content))
                {
                    try
                    {
                        var headers = new Dictionary<string, object>
                        {
                            ["path"] = path,
                            ["name"] = fi.Name,
                            ["folder"] = fi.DirectoryName ?? string.Empty,
                            ["size_bytes"] = fi.Length,
                            ["modified_utc"] = fi.LastWriteTimeUtc.Ticks
                        };
                        // The path serves as the document id, matching the id used for removal, so
                        // one file maps to one semantic document.
                        await _rag.IndexDocumentAsync(_semanticCollection, path, content, headers, ct);
                        embedded = true;
                    }
                    catch (OperationCanceledException) { throw; }
                    catch { /* embedding/store unavailable — keep the keyword row so it stays findable */ }
                }
            }

            // The stored size and time are those read before conversion; a file written during
            // conversion is re-indexed on the next pass.
            var entry = new SearchIndex.IndexEntry
            {
                Path = path,
                Name = fi.Name,
                Folder = fi.DirectoryName ?? string.Empty,
                Content = content,
                SizeBytes = fi.Length,
                ModifiedUtc = fi.LastWriteTimeUtc,
                Extension = ext ?? string.Empty,
                Embedded = embedded
            };

            // Upsert replaces any prior row for the same path; if it fails, the file counts as
            // Failed even when embedding succeeded.
            try { _index.Upsert(entry); }
            catch { return FileOutcome.Failed; }

            return FileOutcome.Indexed;
        }
    }
}
