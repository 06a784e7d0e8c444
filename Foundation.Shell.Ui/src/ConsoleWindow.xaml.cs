using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Foundation.Shell.Ui;

/// <summary>
/// Dual-panel orthodox file manager (F3/F4 family). Left and right panes hold the
/// state of two <see cref="DirectoryPaneViewModel"/> instances; the bottom of the
/// screen shows a F1..F10 legend bar, and an embedded ConEmu-style command line
/// runs shells against the focused pane's <c>CurrentPath</c> with a rolling
/// stdout/stderr output buffer.
/// </summary>
public partial class ConsoleWindow : Window
{
    private enum Side
    {
        /// <summary>
        /// Left is the default focus side at startup.
        /// </summary>
        Left = 0,
        Right = 1,
    }

    private readonly MainViewModel _viewModel = new();
    private PaneViewModel? _leftPane;   // owns tabs; initialized in OnLoaded
    private PaneViewModel? _rightPane;  // owns tabs; initialized in OnLoaded
    private UiSettings _settings = SettingsStore.Load();
    private Side _focused = Side.Left;   // selection side

    // Rolling buffer cap for the inline output region. ~4K chars holds several
    // screens of typical shell output without growing unbounded. The window is
    // a single TextBox; we trim from the front on append (preserving newline
    // boundaries) once we cross the cap.
    private const int OutputBufferCap = 4096; // chars

    public ConsoleWindow()
    {
        InitializeComponent();
        ApplyWindowGeometry();

        Loaded += OnLoaded;
        Closed += OnClosed;
        PreviewKeyDown += OnWindowPreviewKeyDown;
    }

    private void ApplyWindowGeometry()
    {
        if (_settings == null) return;
        // The 600 and 400 floors match the ones checked on close, so a window too small to be
        // useful is neither restored nor saved.
        if (_settings.WindowWidth.HasValue && _settings.WindowWidth.Value >= 600)
            Width = _settings.WindowWidth.Value;
        if (_settings.WindowHeight.HasValue && _settings.WindowHeight.Value >= 400)
            Height = _settings.WindowHeight.Value;
    }

    public MainViewModel ViewModel => _viewModel;

    private DirectoryPaneViewModel? LeftVm => _leftPane?.ActiveTab;
    private DirectoryPaneViewModel? RightVm => _rightPane?.ActiveTab;
    private DirectoryPaneViewModel? FocusedVm => _focused == Side.Left ? LeftVm : RightVm;
    private DirectoryPaneViewModel? OtherVm => _focused == Side.Left ? RightVm : LeftVm;
    private ListBox FocusedList => _focused == Side.Left ? LeftEntries : RightEntries;

    // ---------------------------------------------------------------------
    // Lifecycle
    // ---------------------------------------------------------------------
    private async void OnLoaded(object sender, RoutedEventArgs e)
    {
        await _viewModel.InitializeAsync();
        // Without a transport the panes are never built, so LeftVm, RightVm and FocusedVm stay
        // null. Every handler that checks them then does nothing.
        if (_viewModel.Transport is null) return;

        // Construct the two panes via PaneViewModel, starting at the saved
        // paths (or the user profile when those are gone).
        var leftStart = ResolveInitialPath(_settings?.ConsoleLeftPane?.Path);
        var rightStart = ResolveInitialPath(_settings?.ConsoleRightPane?.Path);

        _leftPane = new PaneViewModel(_viewModel.Transport, _viewModel.Volumes, leftStart);
        _rightPane = new PaneViewModel(_viewModel.Transport, _viewModel.Volumes, rightStart);

        // Bind each ListBox's DataContext / ItemsSource to its
        // DirectoryPaneViewModel so the {Binding} expressions in the XAML
        // resolve against the pane directly.
        LeftEntries.DataContext = LeftVm;
        RightEntries.DataContext = RightVm;
        LeftEntries.ItemsSource = LeftVm.Entries;
        RightEntries.ItemsSource = RightVm.Entries;

        // Wire path tooltip updates.
        if (LeftVm is not null) LeftVm.PropertyChanged += OnLeftPropertyChanged;
        if (RightVm is not null) RightVm.PropertyChanged += OnRightPropertyChanged;

        // Track entries collection so the summary line tracks file counts.
        LeftVm.Entries.CollectionChanged += (_, _) => RefreshLeftSummary();
        RightVm.Entries.CollectionChanged += (_, _) => RefreshRightSummary();

        // Open both panes. Failure swallows so a broken path / transport hiccup
        // doesn't kill the whole window — user can navigate via typed command.
        try { await LeftVm.OpenAsync(leftStart); } catch { }
        try { await RightVm.OpenAsync(rightStart); } catch { }

        RefreshChromeFromVms();
        ApplyFocusVisual();
        LeftEntries.Focus();

        // Match Explorer UX: auto-select the first row on open so a
        // single F5/F7/F8 operates against something by default.
        if (LeftEntries.Items.Count > 0 && LeftEntries.SelectedItem == null)
            LeftEntries.SelectedIndex = 0;
    }

    private void OnLeftPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(DirectoryPaneViewModel.CurrentPath))
        {
            LeftPathLabel.Text = LeftVm?.CurrentPath ?? string.Empty;
            UpdateCommandPrompt();
        }
    }

    private void OnRightPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(DirectoryPaneViewModel.CurrentPath))
        {
            RightPathLabel.Text = RightVm?.CurrentPath ?? string.Empty;
            UpdateCommandPrompt();
        }
    }

    private void RefreshChromeFromVms()
    {
        LeftPathLabel.Text = LeftVm?.CurrentPath ?? string.Empty;
        RightPathLabel.Text = RightVm?.CurrentPath ?? string.Empty;
        RefreshLeftSummary();
        RefreshRightSummary();
        UpdateCommandPrompt();
    }

    private void RefreshLeftSummary() => LeftSummary.Text = SummaryFor(LeftVm);
    private void RefreshRightSummary() => RightSummary.Text = SummaryFor(RightVm);

    private static string SummaryFor(DirectoryPaneViewModel? vm)
    {
        if (vm?.Entries is null) return string.Empty;
        // The ".." parent row is not counted. A folder holding one file reads "1 item", and one
        // with only ".." reads "0 items".
        var count = vm.Entries.Count(r => r.Name != "..");
        return count == 1 ? $"{count} item" : $"{count} items";
    }

    private void UpdateCommandPrompt()
    {
        // The focused pane's path is shown as the prompt prefix.
        var path = FocusedVm?.CurrentPath;
        CommandPrompt.Text = string.IsNullOrEmpty(path) ? "$" : path + "$";
    }

    private void OnPaneFocused(object sender, RoutedEventArgs e)
    {
        // The sender decides the side because both lists share this handler. Focus reaching either
        // list by mouse or keyboard updates the prompt and border.
        _focused = ReferenceEquals(sender, LeftEntries) ? Side.Left : Side.Right;
        ApplyFocusVisual();
        UpdateCommandPrompt();
    }

    private void ApplyFocusVisual()
    {
        // The accent border colors the focused pane's frame; the inactive
        // pane keeps the surface color so the dimmer read is obvious at a
        // glance even on a busy 4K display.
        var accent = (Brush)FindResource("ConsoleAccent");
        var dim = (Brush)FindResource("ConsoleSurface");
        LeftPaneFrame.BorderBrush = _focused == Side.Left ? accent : dim;
        RightPaneFrame.BorderBrush = _focused == Side.Right ? accent : dim;
    }

    private string ResolveInitialPath(string? savedPath)
    {
        // A saved path is used only if it still exists. Otherwise the user profile is used, and
        // "C:\\" only if the profile folder is also missing.
        if (!string.IsNullOrEmpty(savedPath) && System.IO.Directory.Exists(savedPath))
            return savedPath;
        // Fall back to the user profile when the saved path is missing — better
        // than dropping the panes on disk root which looks like the app broke.
        var home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        return System.IO.Directory.Exists(home) ? home : "C:\\";
    }

    // ---------------------------------------------------------------------
    // Keyboard
    // ---------------------------------------------------------------------
    private async void OnWindowPreviewKeyDown(object sender, KeyEventArgs e)
    {
        // If focus is inside the command box, its own keydown handler handles
        // Enter and we let the rest pass.
        if (Keyboard.FocusedElement is TextBox && Keyboard.FocusedElement != CommandBox)
            return;

        // ConEmu pane switch: Tab / Shift+Tab flips between the two pane bodies,
        // matching the tabs-don't-exist-here primary use case.
        if (e.Key == Key.Tab && Keyboard.FocusedElement != CommandBox)
        {
            e.Handled = true;
            _focused = _focused == Side.Left ? Side.Right : Side.Left;
            FocusedList.Focus();
            ApplyFocusVisual();
            UpdateCommandPrompt();
            return;
        }

        // Ctrl+O focuses the command line.
        if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.O)
        {
            e.Handled = true;
            CommandBox.Focus();
            return;
        }

        switch (e.Key)
        {
            case Key.F1:
                e.Handled = true;
                OnKeyHelp(this, e);
                break;
            case Key.F3:
                e.Handled = true;
                OnKeyView(this, e);
                break;
            case Key.F4:
                e.Handled = true;
                OnKeyEdit(this, e);
                break;
            case Key.F5:
                e.Handled = true;
                await CopyOrMoveFlowAsync(move: false);
                break;
            case Key.F6:
                e.Handled = true;
                await CopyOrMoveFlowAsync(move: true);
                break;
            case Key.F7:
                e.Handled = true;
                await NewFolderFlowAsync();
                break;
            case Key.F8:
            case Key.Delete:
                // In the command box Delete edits the typed text.
                if (e.Key == Key.Delete && Keyboard.FocusedElement == CommandBox) break;
                e.Handled = true;
                // Holding Shift asks for permanent deletion. The F8 bar button always passes
                // permanent: false.
                await DeleteSelectedFlowAsync(permanent: (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift);
                break;
            case Key.F9:
                e.Handled = true;
                await RenameSelectedFlowAsync();
                break;
            case Key.F10:
                e.Handled = true;
                Close();
                break;
            // F2 is listed only so the key is recognised. It is not marked handled, so it
            // continues to the focused control.
            case Key.F2:
                break;
        }
    }

    private async void OnEntryKeyDown(object sender, KeyEventArgs e)
    {
        if (Keyboard.FocusedElement is TextBox && Keyboard.FocusedElement != CommandBox) return;
        switch (e.Key)
        {
            case Key.Enter:
                e.Handled = true;
                await ActivateFocusedAsync();
                break;
            case Key.Back:
                e.Handled = true;
                var parent = TryGetParent(FocusedVm?.CurrentPath);
                if (!string.IsNullOrEmpty(parent) && FocusedVm is not null)
                    try { await FocusedVm.NavigateAsync(parent); } catch { }
                break;
        }
    }

    private async void OnEntryDoubleClick(object sender, MouseButtonEventArgs e)
    {
        await ActivateFocusedAsync();
    }

    private async Task ActivateFocusedAsync()
    {
        // Only the single SelectedItem is acted on, even when several rows are selected in
        // Extended mode.
        if (FocusedList?.SelectedItem is not DirEntryRow row) return;
        if (row.IsDirectory && !string.IsNullOrEmpty(row.Path))
        {
            try { await FocusedVm!.NavigateAsync(row.Path!); } catch { }
            return;
        }
        FileOpsService.ActivateFile(row.Path!, _settings, _viewModel?.Transport, owner: this);
    }

    /// <summary>
    /// At a drive root GetDirectoryName yields null, so Backspace at the top of a volume does
    /// nothing. Malformed paths also give null instead of throwing.
    /// </summary>
    private static string? TryGetParent(string? path)
    {
        if (string.IsNullOrEmpty(path)) return null;
        try
        {
            var parent = System.IO.Path.GetDirectoryName(path);
            return string.IsNullOrEmpty(parent) ? null : parent;
        }
        catch { return null; }
    }

    // ---------------------------------------------------------------------
    // Function-key handlers (also reachable via bar-button clicks)
    // ---------------------------------------------------------------------
    private void OnKeyHelp(object sender, RoutedEventArgs e)
    {
        var help = new HelpWindow { Owner = this };
        help.Show();
    }

    private void OnKeyMenu(object sender, RoutedEventArgs e)
    {
        // The F2 menu slot has no menu in this layout; the command line is
        // the keyboard surface for shell ops in this window.
    }

    private void OnKeyView(object sender, RoutedEventArgs e)
    {
        if (FocusedList?.SelectedItem is not DirEntryRow row || row.IsDirectory) return;
        FileOpsService.OpenInViewer(row.Path!, _viewModel?.Transport, owner: this);
    }

    private void OnKeyEdit(object sender, RoutedEventArgs e)
    {
        if (FocusedList?.SelectedItem is not DirEntryRow row || row.IsDirectory) return;
        FileOpsService.OpenInPreferredEditor(row.Path!, _settings, _viewModel?.Transport, owner: this);
    }

    private async void OnKeyCopy(object sender, RoutedEventArgs e) => await CopyOrMoveFlowAsync(move: false);

    private async void OnKeyMove(object sender, RoutedEventArgs e) => await CopyOrMoveFlowAsync(move: true);

    private async void OnKeyMkDir(object sender, RoutedEventArgs e) => await NewFolderFlowAsync();

    private async void OnKeyDelete(object sender, RoutedEventArgs e) => await DeleteSelectedFlowAsync(permanent: false);

    private async void OnKeyRename(object sender, RoutedEventArgs e) => await RenameSelectedFlowAsync();

    private void OnKeyQuit(object sender, RoutedEventArgs e) => Close();

    private async Task NewFolderFlowAsync()
    {
        if (FocusedVm is null) return;
        var name = InputDialog.Prompt(this, "New folder", "Folder name:", "");
        if (string.IsNullOrWhiteSpace(name)) return;
        try
        {
            await FocusedVm.CreateDirectoryAsync(name.Trim());
        }
        catch
        {
            // Swallow — the typed `mkdir` in the command line is the better
            // diagnostic surface when nothing else catches.
        }
    }

    private async Task RenameSelectedFlowAsync()
    {
        if (FocusedVm is null) return;
        if (FocusedList?.SelectedItem is not DirEntryRow row) return;
        // The ".." row is never renamed.
        if (row.Name == "..") return;
        var newName = InputDialog.Prompt(this, "Rename", "New name:", row.Name);
        if (string.IsNullOrWhiteSpace(newName)) return;
        // The comparison is ordinal, so a change in case alone still counts as a rename.
        if (string.Equals(newName.Trim(), row.Name, StringComparison.Ordinal)) return;
        try { await FocusedVm.RenameAsync(row.Path!, newName.Trim()); } catch { }
    }

    private async Task DeleteSelectedFlowAsync(bool permanent)
    {
        if (FocusedVm is null) return;
        // The helper both confirms with the user and builds the target list. Nothing is deleted
        // when it returns false.
        if (!FileOpsService.ConfirmAndPrepareDelete(
            FocusedList!.SelectedItems.OfType<DirEntryRow>().ToList(),
            permanent,
            _settings,
            owner: this,
            out var targets))
            return;

        await FocusedVm.DeleteAsync(targets, recursive: true, moveToRecycleBin: !permanent);

        // Refresh the OTHER pane in case the user is mid-way through a
        // cross-pane move/copy and the destination's free-space should
        // reflect the deletion before they hit the next F-key.
        if (OtherVm is not null)
            OtherVm.RefreshFreeSpaceNowAsync();
    }

    private async Task CopyOrMoveFlowAsync(bool move)
    {
        if (FocusedVm is null || OtherVm is null) return;
        // ".." is dropped from the selection, so selecting only the parent row does nothing.
        var targets = FocusedList.SelectedItems.OfType<DirEntryRow>()
            .Where(r => r is not null && r.Name != "..").ToList();
        if (targets.Count == 0) return;
        var destination = OtherVm.CurrentPath;
        if (string.IsNullOrEmpty(destination)) return;
        var paths = targets.Select(r => r.Path!).ToArray();

        try
        {
            if (move)
                await FocusedVm.MoveAsync(paths, destination, Foundation.Shell.Contracts.V1.Operations.ConflictPolicy.Overwrite);
            else
                await FocusedVm.CopyAsync(paths, destination, Foundation.Shell.Contracts.V1.Operations.ConflictPolicy.Overwrite);
        }
        catch
        {
        }

        // Ensure the other pane reflects the new location even if its
        // watcher won't catch synthetic copies (e.g. cross-volume).
        OtherVm.RefreshAsync();
    }

    // ---------------------------------------------------------------------
    // Inline command box — runs shells against focused pane's CurrentPath
    // ---------------------------------------------------------------------
    private async void OnCommandKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key != Key.Enter) return;
        e.Handled = true;
        var cmd = (CommandBox.Text ?? string.Empty).Trim();
        if (string.IsNullOrEmpty(cmd)) return;
        CommandBox.Text = string.Empty;
        await RunShellCommandAsync(cmd);
    }

    private async Task RunShellCommandAsync(string cmd)
    {
        var path = FocusedVm?.CurrentPath;
        if (string.IsNullOrEmpty(path))
        {
            AppendOutput("(no working directory)\n");
            return;
        }

        AppendOutput($"{path}$ {cmd}\n");
        try
        {
            // The text is passed to cmd.exe with /c, so the shell parses it and exits after one
            // command. The working directory is the focused pane's path at the moment Enter is
            // pressed.
            var psi = new ProcessStartInfo("cmd.exe", "/c " + cmd)
            {
                WorkingDirectory = path,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                CreateNoWindow = true,
                StandardOutputEncoding = Encoding.UTF8,
                StandardErrorEncoding = Encoding.UTF8,
            };

            using var p = Process.Start(psi);
            if (p is null)
            {
                AppendOutput("(failed to start cmd.exe)\n");
                return;
            }

            // Both pipes are drained at the same time before waiting for exit. A child that fills
            // one redirected pipe while nothing reads it would block, and WaitForExitAsync would
            // then never finish.
            var outTask = p.StandardOutput.ReadToEndAsync();
            var errTask = p.StandardError.ReadToEndAsync();
            await Task.WhenAll(outTask, errTask);
            await p.WaitForExitAsync();

            // Output is appended only after the process exits, and all of stdout comes before all
            // of stderr. The two streams are never interleaved in the order they were written.
            if (!string.IsNullOrEmpty(outTask.Result)) AppendOutput(outTask.Result);
            if (!string.IsNullOrEmpty(errTask.Result)) AppendOutput(errTask.Result);
        }
        catch (Exception ex)
        {
            AppendOutput($"error: {ex.Message}\n");
        }

        // Refresh both panes — the shell may have changed the filesystem
        // (`mkdir`, `copy`, `del`) either side, and we can't tell which.
        try { if (LeftVm is not null) await LeftVm.RefreshAsync(); } catch { }
        try { if (RightVm is not null) await RightVm.RefreshAsync(); } catch { }
    }

    // ---------------------------------------------------------------------
    // Output region (ConEmu's bottom inline console) — rolling-buffer helper
    // ---------------------------------------------------------------------
    private void AppendOutput(string text)
    {
        // Empty text returns before the region is made visible, so an empty command result never
        // reveals the output area.
        if (string.IsNullOrEmpty(text)) return;
        OutputRegion.Visibility = Visibility.Visible;
        var current = OutputText.Text ?? string.Empty;
        var combined = current + text;
        // The cap is only enforced here, so OutputText never holds more than OutputBufferCap chars
        // after an append. A single append longer than the cap still shrinks to at most the cap.
        if (combined.Length > OutputBufferCap)
        {
            // Drop whole lines off the front so the last `cap` characters land
            // on a line boundary. Without this the visible buffer slowly
            // shifts mid-line as content scrolls past.
            var trimFrom = combined.Length - OutputBufferCap;
            // Searching from trimFrom finds the first line break inside the part that must go
            // anyway, so the kept text starts on a fresh line. For example, combined is 4100
            // chars, so trimFrom is 4. If the first "\n" at or after index 4 is at index 10,
            // keeping from 11 leaves 4089 chars. If no "\n" follows trimFrom, the text is cut
            // mid-line to exactly the last 4096 chars.
            var newlineIdx = combined.IndexOf("\n", trimFrom, StringComparison.Ordinal);
            var keepFrom = newlineIdx >= 0 ? newlineIdx + 1 : trimFrom;
            combined = combined.Substring(keepFrom);
        }
        OutputText.Text = combined;
        // Moving the caret and scrolling both keep the newest output in view after the Text
        // replacement.
        OutputText.CaretIndex = combined.Length;
        OutputScroller.ScrollToEnd();
    }

    // ---------------------------------------------------------------------
    // Shutdown
    // ---------------------------------------------------------------------
    private async void OnClosed(object? sender, EventArgs e)
    {
        try
        {
            // Snapshot the live pane paths back into settings so the next launch
            // restores the user's last working directories.
            if (LeftVm is not null && !string.IsNullOrEmpty(LeftVm.CurrentPath))
                _settings.ConsoleLeftPane = new PaneSettings { Path = LeftVm.CurrentPath };
            if (RightVm is not null && !string.IsNullOrEmpty(RightVm.CurrentPath))
                _settings.ConsoleRightPane = new PaneSettings { Path = RightVm.CurrentPath };
            // These floors match ApplyWindowGeometry, so a tiny size is never written to the
            // settings.
            if (Width >= 600) _settings.WindowWidth = Width;
            if (Height >= 400) _settings.WindowHeight = Height;

            // Settings are saved before the panes are disposed, while CurrentPath can still be
            // read.
            SettingsStore.Save(_settings);
        }
        catch { }

        // Detach event listeners before disposing the panes.
        if (LeftVm is not null) LeftVm.PropertyChanged -= OnLeftPropertyChanged;
        if (RightVm is not null) RightVm.PropertyChanged -= OnRightPropertyChanged;
        if (_leftPane is not null)
            foreach (var tab in _leftPane.Tabs.ToList())
                try { await tab.DisposeAsync(); } catch { }
        if (_rightPane is not null)
            foreach (var tab in _rightPane.Tabs.ToList())
                try { await tab.DisposeAsync(); } catch { }
        // The main view model is disposed last, after the tabs that were built from its transport.
        try { await _viewModel.DisposeAsync(); } catch { }
    }
}
