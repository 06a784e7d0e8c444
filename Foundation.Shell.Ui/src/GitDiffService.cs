using System;
using System.Collections.Generic;
using System.Linq;
using LibGit2Sharp;

namespace Foundation.Shell.Ui
{
    /// <summary>
    /// Classifies a single logical line in a unified-diff hunk. Drives the per-line colour
    /// and the gutter symbol in the in-app diff viewer.
    /// </summary>
    public enum DiffLineKind
    {
        Context,
        Add,
        Remove,
        HunkHeader,
        Notice
    }

    /// <summary>
    /// One display row in the diff viewer. We carry both the rendered text (without the leading
    /// '+'/'-'/' ' markers) and the original line numbers so the gutter can show an old and a
    /// new line-number column side by side.
    /// </summary>
    public sealed class DiffLine
    {
        public DiffLineKind Kind { get; init; }
        public string Text { get; init; } = string.Empty;
        /// <summary>
        /// -1 means the line has no number on the old side, as for an added line, a hunk header or
        /// a notice; the gutter should leave that column blank.
        /// </summary>
        public int OldLineNumber { get; init; } = -1;
        /// <summary>
        /// -1 means the line has no number on the new side, as for a removed line, a hunk header or
        /// a notice.
        /// </summary>
        public int NewLineNumber { get; init; } = -1;
    }

    /// <summary>
    /// Produces unified diffs for a single working-tree path. Nothing is computed until a
    /// caller asks for it; the repository handle is shared with <see cref="GitStatusService"/>.
    /// </summary>
    public static class GitDiffService
    {
        /// <summary>
        /// Working tree vs HEAD for a single absolute path (<c>git diff HEAD -- &lt;file&gt;</c>).
        /// Untracked / unmodified files return an empty array, which the caller treats as
        /// "no diff to show".
        /// </summary>
        public static IReadOnlyList<DiffLine> GetWorkingTreeDiff(string repoRoot, string absolutePath)
        {
            if (string.IsNullOrEmpty(repoRoot) || string.IsNullOrEmpty(absolutePath))
                return Array.Empty<DiffLine>();

            // Null when the path is outside repoRoot, so a file from another repository gives no
            // diff instead of a wrong one.
            string? rel = ToRepoRelative(repoRoot, absolutePath);
            if (string.IsNullOrEmpty(rel)) return Array.Empty<DiffLine>();

            string? patchText = GitStatusService.WithRepository(repoRoot, repo =>
            {
                // HEAD may be missing on a brand-new repo (no commits yet); in that case fall
                // back to "everything is added" by diffing against the empty tree.
                Tree? headTree = repo.Head?.Tip?.Tree;

                CompareOptions opts = new()
                {
                    ContextLines = 3,
                    InterhunkLines = 0,
                    IncludeUnmodified = false,
                    Similarity = SimilarityOptions.Renames
                };

                // Any failure from Compare gives an empty string, so the caller sees the same "no
                // diff" as for an unmodified file.
                Patch? patch;
                try
                {
                    patch = repo.Diff.Compare<Patch>(
                        headTree,
                        DiffTargets.WorkingDirectory,
                        new[] { rel },
                        explicitPathsOptions: null,
                        compareOptions: opts);
                }
                catch
                {
                    return string.Empty;
                }

                // Only one path is passed, so the first entry is the only one; a null or empty
                // patch means there is no change.
                return patch?.FirstOrDefault()?.Patch ?? string.Empty;
            });

            if (string.IsNullOrEmpty(patchText)) return Array.Empty<DiffLine>();
            return ParseUnifiedDiff(patchText);
        }

        private static string? ToRepoRelative(string repoRoot, string absolutePath)
        {
            // Both sides are trimmed so the separator that StartsWith adds is never doubled.
            string rr = repoRoot.TrimEnd('\\', '/');
            string ap = absolutePath.TrimEnd('\\', '/');
            if (!ap.StartsWith(rr + System.IO.Path.DirectorySeparatorChar,
                               StringComparison.OrdinalIgnoreCase))
                return null;
            // Example: root C:\r and path C:\r\src\a.cs give "src/a.cs"; the +1 skips the
            // separator.
            return ap.Substring(rr.Length + 1).Replace('\\', '/');
        }

        /// <summary>
        /// Parses a unified-diff patch into per-line entries. We intentionally drop the per-file
        /// header (`diff --git`/`index`/`--- +++`); only hunk headers and body lines survive,
        /// which is what the gutter + colour rendering need.
        /// </summary>
        private static IReadOnlyList<DiffLine> ParseUnifiedDiff(string patchText)
        {
            var result = new List<DiffLine>();
            int oldLine = 0;
            int newLine = 0;
            bool inHunk = false;

            // Splitting on '\n' and then trimming '\r' copes with both LF and CRLF patches.
            string[] lines = patchText.Split('\n');
            foreach (string raw in lines)
            {
                string line = raw.EndsWith("\r", StringComparison.Ordinal)
                    ? raw[..^1]
                    : raw;

                // These checks run before the '+'/'-' switch so that "+++ " and "--- " headers are
                // not read as added or removed lines.
                if (line.StartsWith("diff --git", StringComparison.Ordinal) ||
                    line.StartsWith("index ", StringComparison.Ordinal) ||
                    (!inHunk && line.StartsWith("--- ", StringComparison.Ordinal)) ||
                    (!inHunk && line.StartsWith("+++ ", StringComparison.Ordinal)) ||
                    line.StartsWith("new file mode", StringComparison.Ordinal) ||
                    line.StartsWith("deleted file mode", StringComparison.Ordinal) ||
                    line.StartsWith("old mode", StringComparison.Ordinal) ||
                    line.StartsWith("new mode", StringComparison.Ordinal) ||
                    line.StartsWith("similarity index", StringComparison.Ordinal) ||
                    line.StartsWith("rename from", StringComparison.Ordinal) ||
                    line.StartsWith("rename to", StringComparison.Ordinal) ||
                    line.StartsWith("copy from", StringComparison.Ordinal) ||
                    line.StartsWith("copy to", StringComparison.Ordinal))
                {
                    // File header noise; skip it from the rendered diff.
                    continue;
                }

                if (line.StartsWith("Binary files", StringComparison.Ordinal))
                {
                    result.Add(new DiffLine { Kind = DiffLineKind.Notice, Text = line });
                    continue;
                }

                // The old and new counters only mean something after the first hunk header; until
                // then both are 0.
                if (line.StartsWith("@@", StringComparison.Ordinal))
                {
                    // "@@ -1,4 +1,5 @@ heading" → reset counters at the hunk's start lines.
                    (oldLine, newLine) = ParseHunkHeader(line);
                    inHunk = true;
                    result.Add(new DiffLine { Kind = DiffLineKind.HunkHeader, Text = line });
                    continue;
                }

                if (line.StartsWith("\\", StringComparison.Ordinal))
                {
                    // "\ No newline at end of file" — informational only.
                    result.Add(new DiffLine { Kind = DiffLineKind.Notice, Text = line });
                    continue;
                }

                if (line.Length == 0)
                {
                    // Trailing empty split entry; nothing to render.
                    continue;
                }

                char marker = line[0];
                string body = line.Length > 1 ? line.Substring(1) : string.Empty;

                switch (marker)
                {
                    case '+':
                        // Added lines move only the new counter, so the old column stays in step
                        // with the file as it was.
                        result.Add(new DiffLine { Kind = DiffLineKind.Add, Text = body, NewLineNumber = newLine });
                        newLine++;
                        break;
                    case '-':
                        result.Add(new DiffLine { Kind = DiffLineKind.Remove, Text = body, OldLineNumber = oldLine });
                        oldLine++;
                        break;
                    case ' ':
                        result.Add(new DiffLine
                        {
                            Kind = DiffLineKind.Context,
                            Text = body,
                            OldLineNumber = oldLine,
                            NewLineNumber = newLine
                        });
                        oldLine++;
                        newLine++;
                        break;
                    default:
                        // Unknown prefix: render the line verbatim as context.
                        result.Add(new DiffLine { Kind = DiffLineKind.Context, Text = line });
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Extracts the hunk start coordinates from `@@ -L,N +L,N @@ context-heading`.
        /// Falls back to (1, 1) when a header is malformed.
        /// </summary>
        private static (int oldStart, int newStart) ParseHunkHeader(string line)
        {
            try
            {
                // In "@@ -12,3 +14,5 @@" the first '-' begins the old range and the first '+'
                // after it begins the new range, which gives (12, 14).
                int dashIdx = line.IndexOf('-');
                if (dashIdx < 0) return (1, 1);
                int plusIdx = line.IndexOf('+', dashIdx);

                int dashEnd = line.IndexOf(' ', dashIdx);
                int plusEnd = plusIdx >= 0 ? line.IndexOf(' ', plusIdx) : -1;
                // A range with no space after it counts as malformed, so the counters restart at
                // 1.
                if (plusIdx < 0 || dashEnd < 0 || plusEnd < 0) return (1, 1);

                string oldRange = line.Substring(dashIdx + 1, dashEnd - dashIdx - 1);
                string newRange = line.Substring(plusIdx + 1, plusEnd - plusIdx - 1);

                // The count after the comma is not used; the counters are only moved on by the
                // body lines.
                int oldStart = int.Parse(oldRange.Split(',')[0]);
                int newStart = int.Parse(newRange.Split(',')[0]);
                return (oldStart, newStart);
            }
            catch
            {
                return (1, 1);
            }
        }
    }
}
