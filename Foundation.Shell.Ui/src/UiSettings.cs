using System.ComponentModel;

namespace Foundation.Shell.Ui;

/// <summary>
/// Everything the shell UI persists between runs. Stored as JSON by <see cref="SettingsStore"/>;
/// a property left out of the file keeps the default below.
/// </summary>
public sealed class UiSettings
{
    // General
    public DoubleClickAction FileActivateAction { get; set; } = DoubleClickAction.OpenDefault;
    public ThemeMode Theme { get; set; } = ThemeMode.Auto;
    /// <summary>UI language tag; null or empty follows the OS culture.</summary>
    public string? UiCulture { get; set; }
    public WindowMode DefaultWindowMode { get; set; } = WindowMode.Commander;
    public bool RunInTrayOnClose { get; set; }
    public bool StartWithWindows { get; set; }
    /// <summary>RegisterHotKey modifier bits (0x8 Win, 0x2 Ctrl, 0x1 Alt, 0x4 Shift); default Win+Alt.</summary>
    public uint HotkeyModifiers { get; set; } = 0x0009;
    /// <summary>Virtual-key code of the global hotkey; default R.</summary>
    public uint HotkeyKey { get; set; } = 0x52;
    public bool HasSeenIntroTour { get; set; }
    public int IntroTourVersion { get; set; }
    public bool ShowHiddenFiles { get; set; }
    /// <summary>Set by the delete dialog's "don't ask again"; recycle-bin deletes then skip it.</summary>
    public bool SkipDeleteConfirmation { get; set; }

    // Semantic search
    public string? SemanticModelPath { get; set; }
    public string? SemanticTokenizerPath { get; set; }

    /// <summary>Per-extension edit commands (".txt" → command line).</summary>
    public Dictionary<string, string>? EditHandlers { get; set; }
    public List<CustomCommand>? CustomCommands { get; set; }

    // Window geometry (shared by the window styles)
    public double? WindowWidth { get; set; }
    public double? WindowHeight { get; set; }

    // Per-window pane state
    public PaneSettings? ConsoleLeftPane { get; set; }
    public PaneSettings? ConsoleRightPane { get; set; }
    public PaneSettings? ExplorerPane { get; set; }
    public PaneSettings? FinderPane { get; set; }

    // Explorer
    public ExplorerViewMode? ExplorerViewMode { get; set; }
    public bool ExplorerDetailsPaneVisible { get; set; }
    public double ExplorerDetailsPaneWidth { get; set; }

    // Finder
    public FinderViewMode? FinderViewMode { get; set; }
    public List<FinderFavorite>? FinderFavorites { get; set; }
    public List<FinderTag>? FinderTags { get; set; }
    public List<string>? FinderRecentPaths { get; set; }
    public List<string>? FinderExpandedPaths { get; set; }
    /// <summary>Legacy tag assignments (path → tag names), moved into the tag store by TagMigration.</summary>
    public Dictionary<string, List<string>>? FinderFileTags { get; set; }
    public bool FinderFileTagsMigratedToAds { get; set; }
}

/// <summary>One pane's remembered location, sort and background tabs.</summary>
public sealed class PaneSettings
{
    public string? Path { get; set; }
    public string? SortColumn { get; set; }
    public ListSortDirection SortDirection { get; set; }
    public string[]? BackgroundTabPaths { get; set; }
}
