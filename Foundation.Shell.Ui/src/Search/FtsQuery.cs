using System;
using System.Text;

namespace Foundation.Shell.Ui.Search;

/// <summary>Converts raw user input into a safe FTS5 query: every run of letters/digits is quoted, everything else is dropped.</summary>
public static class FtsQuery
{
    /// <summary>Returns an empty string when nothing searchable is present.</summary>
    public static string Sanitize(string raw)
    {
        // Null, empty and whitespace-only input all yield an empty query, which callers treat as
        // nothing to search.
        if (string.IsNullOrWhiteSpace(raw))
            return string.Empty;

        // Prefix match ("foo*") only when the input does not end on whitespace; "foo bar " must not prefix-match "bar".
        bool wantsPrefix = !char.IsWhiteSpace(raw[^1]);

        var sb = new StringBuilder();
        int emitted = 0;
        int i = 0;
        while (i < raw.Length)
        {
            while (i < raw.Length && !char.IsLetterOrDigit(raw[i])) i++;
            if (i >= raw.Length) break;

            int start = i;
            while (i < raw.Length && char.IsLetterOrDigit(raw[i])) i++;

            if (emitted > 0) sb.Append(' ');
            // Quoting each run as a phrase strips FTS5 operators and syntax from user text; quotes
            // are never emitted inside a run because only letters and digits are kept.
            sb.Append('"').Append(raw, start, i - start).Append('"');
            emitted++;
        }

        if (emitted == 0)
            return string.Empty;

        // The star follows the last quoted phrase, so only the final term is prefix-matched: "foo
        // ba" becomes "foo" "ba"*.
        if (wantsPrefix) sb.Append('*');
        return sb.ToString();
    }
}
