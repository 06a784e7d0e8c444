using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Foundation.Shell.Ui;

/// <summary>
/// The state a command is being run against — current dir, selection,
/// and the "first" item (drives the {file}-family wildcards).
/// </summary>
public sealed class CommandContext
{
    public string Directory { get; init; } = string.Empty;
    public IReadOnlyList<string> Selection { get; init; } = Array.Empty<string>();
    /// <summary>
    /// Empty when nothing is selected, which makes every {file}-family wildcard expand to an empty
    /// string.
    /// </summary>
    public string FirstFile => Selection.Count > 0 ? Selection[0] : string.Empty;
}

/// <summary>
/// One user-defined command: a button on the command bar (optionally
/// bound to a hotkey) that launches a program.
/// </summary>
public sealed class CustomCommand
{
    public string Name { get; set; } = string.Empty;
    /// <summary>Segoe MDL2 glyph code point, e.g. "&#xE756;"; empty = no icon.</summary>
    public string Glyph { get; set; } = string.Empty;
    public string Program { get; set; } = string.Empty;
    /// <summary>May contain {file}, {dir}, {selname} etc. wildcards.</summary>
    public string Arguments { get; set; } = string.Empty;
    public string WorkingDir { get; set; } = string.Empty;
    /// <summary>Human-display binding. Empty = unbound.</summary>
    public string Hotkey { get; set; } = string.Empty;
    /// <summary>Launch via cmd /k (for console programs).</summary>
    public bool RunInShell { get; set; }
    /// <summary>Ask before launching.</summary>
    public bool ConfirmBeforeRun { get; set; }
}

/// <summary>
/// Expands the user-command wildcards. Expansion is purely textual and
/// happens at run time; unknown wildcards are left as-is.
/// </summary>
public static class CommandTemplate
{
    public static string Expand(string pattern, CommandContext ctx)
    {
        if (string.IsNullOrEmpty(pattern) || ctx == null) return pattern ?? string.Empty;
        var first = ctx.FirstFile;
        // Every wildcard is matched whole, braces included, in a single pass: {dirname} never
        // matches as {dir}, {selname} never as {sel}, and so on. Values are inserted raw, but
        // inserted text is not scanned again, so a path containing a wildcard stays as it is.
        return Regex.Replace(pattern,
            @"\{(dirname|dir|selname|sel|filename|filestem|fileext|file)\}",
            m => m.Groups[1].Value switch
            {
                "dirname" => SafeName(ctx.Directory),
                "dir" => ctx.Directory ?? string.Empty,
                "selname" => JoinQuoted(ctx.Selection.Select(SafeName)),
                "sel" => JoinQuoted(ctx.Selection),
                "filename" => SafeName(first),
                "filestem" => StemOf(first),
                "fileext" => ExtOf(first),
                _ => Quote(first)
            });
    }

    private static string SafeName(string path)
    {
        if (string.IsNullOrEmpty(path)) return string.Empty;
        // For "C:\Data\" this gives "Data" rather than an empty string; if GetFileName throws, the
        // input is returned unchanged.
        try { return Path.GetFileName(path.TrimEnd('\\', '/')); }
        catch { return path; }
    }
    private static string StemOf(string path)
    {
        if (string.IsNullOrEmpty(path)) return string.Empty;
        try { return Path.GetFileNameWithoutExtension(path); }
        catch { return path; }
    }
    private static string ExtOf(string path)
    {
        if (string.IsNullOrEmpty(path)) return string.Empty;
        try { return Path.GetExtension(path); }
        catch { return string.Empty; }
    }
    private static string Quote(string s) =>
        string.IsNullOrEmpty(s) ? string.Empty : "\"" + s + "\"";
    private static string JoinQuoted(IEnumerable<string> items) =>
        string.Join(" ", items.Where(i => !string.IsNullOrEmpty(i)).Select(Quote));
}

public static class CustomCommandRunner
{
    /// <summary>Returns null on success, else an error message (no MessageBox
    /// here — the caller decides how to surface it).</summary>
    public static string? Run(CustomCommand cmd, CommandContext ctx)
    {
        if (cmd == null) return "No command.";
        // A shell command may have no program because cmd /k with empty text just opens a console.
        if (string.IsNullOrWhiteSpace(cmd.Program) && !cmd.RunInShell)
            return "Command has no program set.";

        string program = CommandTemplate.Expand(cmd.Program, ctx);
        string args = CommandTemplate.Expand(cmd.Arguments, ctx);
        string? workingDirFromCmd;
        if (!string.IsNullOrWhiteSpace(cmd.WorkingDir))
        {
            workingDirFromCmd = CommandTemplate.Expand(cmd.WorkingDir, ctx);
        }
        else
        {
            // With no working directory set, the command runs in the current folder of the
            // context, or none when the context is null.
            workingDirFromCmd = ctx?.Directory ?? string.Empty;
        }
        string? workingDir = workingDirFromCmd;

        try
        {
            ProcessStartInfo psi;
            if (cmd.RunInShell)
            {
                // Program and arguments are joined into one line handed to cmd /k, so cmd parses
                // quotes and operators in the expanded text.
                string commandLine = string.IsNullOrWhiteSpace(args)
                    ? program : program + " " + args;
                psi = new ProcessStartInfo("cmd.exe", "/k " + commandLine)
                {
                    UseShellExecute = true,
                    WorkingDirectory = DirOrFallback(workingDir)
                };
            }
            else
            {
                psi = new ProcessStartInfo(program, args)
                {
                    UseShellExecute = true,
                    WorkingDirectory = DirOrFallback(workingDir)
                };
            }
            Process.Start(psi);
            return null;
        }
        catch (Exception ex)
        {
            // Any start failure, including a missing program, comes back as text instead of an
            // exception.
            return "Couldn't run “" + cmd.Name + "”: " + ex.Message;
        }
    }

    /// <summary>
    /// A directory that does not exist becomes empty, letting Process.Start use its default instead
    /// of failing on a bad WorkingDirectory.
    /// </summary>
    private static string DirOrFallback(string? dir) =>
        string.IsNullOrEmpty(dir) || !Directory.Exists(dir)
            ? string.Empty
            : dir;
}
