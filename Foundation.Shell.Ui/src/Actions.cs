/*
 * Declares the option sets the shell UI chooses between: viewer, window, zoom and view modes,
 * double-click and paste behaviour, sidebar specials, link kinds, grouping and theme, plus an
 * asynchronous rename callback type.
 */
using System.Windows;

namespace Foundation.Shell.Ui;

public enum ViewerMode { Empty, Text, Image, Hex, Pdf }
public enum DoubleClickAction { View, Edit, OpenDefault }
public enum WindowMode { Commander, Explorer, Finder, Console }
public enum ZoomMode { Fit, Actual, FitWidth, Custom }
public enum ExplorerViewMode { Details, Thumbnails }
public enum FinderViewMode { Icon, List, Columns, Gallery }
public enum FinderSidebarSpecialKind { Recents, Network, Trash }
public enum ProcessLockAppType
{
    Unknown             = 0,
    MainWindow          = 1,
    OtherWindow         = 2,
    Service             = 3,
    Explorer            = 4,
    Console             = 5,
    /// <summary>
    /// Critical is set to 1000, far apart from the contiguous values 0 to 5.
    /// </summary>
    Critical            = 1000,
}
public enum LinkKind { Symbolic, Junction, Hard }
public enum PasteIntent { None, Copy, Move }

/// <summary>
/// Receives a path and a new name, and yields its bool result asynchronously.
/// </summary>
public delegate Task<bool> RenameOp(string path, string newName);
public enum DirGrouping { None, Kind }
public enum ThemeMode
{
    Auto,
    Dark,
    Light,
}
