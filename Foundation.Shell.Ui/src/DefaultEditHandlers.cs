namespace Foundation.Shell.Ui;

/// <summary>
/// The default per-extension edit handlers: every common text extension opens in the best text
/// editor found on this machine.
/// </summary>
public static class DefaultEditHandlers
{
    private static readonly string[] TextExtensions =
    {
        ".txt", ".md", ".log", ".ini", ".cfg", ".conf", ".json", ".xml", ".yaml", ".yml", ".csv",
        ".cs", ".xaml", ".csproj", ".sln", ".props", ".targets", ".js", ".ts", ".css", ".html", ".htm",
        ".py", ".ps1", ".bat", ".cmd", ".sh", ".sql", ".c", ".cpp", ".h", ".java", ".go", ".rs",
    };

    public static Dictionary<string, string> Build()
    {
        var editor = FindBestTextEditor();
        var map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (var ext in TextExtensions)
            map[ext] = editor;
        return map;
    }

    /// <summary>Visual Studio Code, then Notepad++, then Notepad.</summary>
    public static string FindBestTextEditor()
    {
        var localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        var programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
        var programFilesX86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
        var candidates = new[]
        {
            Path.Combine(localAppData, "Programs", "Microsoft VS Code", "Code.exe"),
            Path.Combine(programFiles, "Microsoft VS Code", "Code.exe"),
            Path.Combine(programFiles, "Notepad++", "notepad++.exe"),
            Path.Combine(programFilesX86, "Notepad++", "notepad++.exe"),
        };
        foreach (var candidate in candidates)
        {
            if (!string.IsNullOrEmpty(candidate) && File.Exists(candidate))
                return candidate;
        }
        return "notepad.exe";
    }
}
