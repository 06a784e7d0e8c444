using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Foundation.Shell.Contracts;

namespace Foundation.Shell.Ui;

public partial class SettingsWindow : Window
{
    private readonly UiSettings _settings;
    private CancellationTokenSource? _downloadCts;

    /// <summary>
    /// One row per handler in the Edit actions table — Extension is the
    /// lookup key (lowercase, including the leading dot) and Command is
    /// the command string stored for that extension.
    /// </summary>
    private sealed class HandlerRow
    {
        public string Extension { get; init; }
        public string Command   { get; init; }
    }

    /// <summary>
    /// Minimal always-executable command wrapping a single action.
    /// </summary>
    private sealed class RelayCommand : ICommand
    {
        private readonly Action _action;

        public RelayCommand(Action action)
        {
            _action = action;
        }

        public bool CanExecute(object? parameter) => true;

        public void Execute(object? parameter) => _action();

        public event EventHandler? CanExecuteChanged
        {
            // CanExecute is always true, so there is never a change to raise. The accessors
            // intentionally do nothing.
            add { }
            remove { }
        }
    }

    private readonly ObservableCollection<HandlerRow> _rows = new();

    public SettingsWindow(UiSettings settings)
    {
        InitializeComponent();
        // Checked after InitializeComponent, but before Loaded can call Reload, which reads
        // _settings.
        _settings = settings ?? throw new ArgumentNullException(nameof(settings));
        CloseCommand = new RelayCommand(() => Close());
        // Reload runs on every Loaded, so the controls always reflect the settings object as it is
        // when the window appears.
        Loaded += (_, _) => Reload();
        HandlerList.ItemsSource = _rows;
    }

    public ICommand CloseCommand { get; }

    private void Reload()
    {
        SelectByTag(FileActivateBox, _settings.FileActivateAction.ToString());
        SelectByTag(ThemeBox,        _settings.Theme.ToString());
        SelectByTag(LanguageBox,     _settings.UiCulture ?? string.Empty);
        SemanticModelPathBox.Text     = _settings.SemanticModelPath     ?? string.Empty;
        SemanticTokenizerPathBox.Text = _settings.SemanticTokenizerPath ?? string.Empty;
        SelectByTag(WindowModeBox,   _settings.DefaultWindowMode.ToString());
        RunInTrayBox.IsChecked         = _settings.RunInTrayOnClose;
        // Reads the actual launch-at-login state rather than _settings.StartWithWindows, so the
        // checkbox shows what will really happen.
        StartWithWindowsBox.IsChecked  = AutoStart.IsEnabled();
        // The suffix reflects whether the tray host is running in this
        // session, not just the configured hotkey.
        HotkeyStatusText.Text          = $"Hotkey: {FormatHotkey(_settings.HotkeyModifiers, _settings.HotkeyKey)}"
                                          + (App.IsTrayHosted ? " · active" : " · takes effect on next launch");

        _rows.Clear();
        if (_settings.EditHandlers is not null)
        {
            // Rows are shown sorted case-insensitively by extension, regardless of the
            // dictionary's order.
            foreach (var entry in _settings.EditHandlers.OrderBy(p => p.Key, StringComparer.OrdinalIgnoreCase))
                _rows.Add(new HandlerRow { Extension = entry.Key, Command = entry.Value });
        }

        RefreshModelStatus();
    }

    /// <summary>
    /// Re-checks whether the bundled semantic model is on disk and updates
    /// the status row + button labels accordingly. Called on Loaded and
    /// after a download so the section transitions cleanly
    /// from "needed" to "ready" without the user reopening the dialog.
    /// </summary>
    private void RefreshModelStatus()
    {
        // Custom path takes precedence — when set, the default state
        // doesn't apply. Show the configured path instead.
        bool hasCustomPath = !string.IsNullOrWhiteSpace(_settings.SemanticModelPath)
                             && File.Exists(_settings.SemanticModelPath!.Trim());

        bool defaultDownloaded = SemanticDefaults.DefaultModelDownloaded();

        if (hasCustomPath)
        {
            ModelStatusText.Text = "Custom semantic model configured.";
            ModelDetailText.Text = _settings.SemanticModelPath!.Trim();
            DownloadModelButton.Content = "Re-download default";
            DownloadModelButton.ToolTip = "Pull the bundled all-MiniLM-L6-v2 model into the default location. Your custom path stays in effect — clear it under Advanced to fall back.";
            return;
        }

        if (defaultDownloaded)
        {
            ModelStatusText.Text = App.IsSemanticEnabled
                ? "Semantic search ready — all-MiniLM-L6-v2 (quantized)."
                : "Model downloaded — restart the app to enable semantic search.";
            ModelDetailText.Text = SemanticDefaults.DefaultModelPath;
            DownloadModelButton.Content = "Re-download";
            DownloadModelButton.ToolTip = "Re-pull the bundled model. Useful if the file got corrupted or you want a fresh copy.";
            return;
        }

        ModelStatusText.Text = "Semantic search disabled — model not downloaded.";
        ModelDetailText.Text = "Will download all-MiniLM-L6-v2 (quantized) (~22 MB) from HuggingFace.";
        DownloadModelButton.Content = "Download model";
        DownloadModelButton.ToolTip = "Pull the bundled all-MiniLM-L6-v2 quantized ONNX + tokenizer from HuggingFace. One-time, ~22 MB, no further configuration needed.";
    }

    private async void OnDownloadModelClick(object sender, RoutedEventArgs e)
    {
        // _downloadCts doubles as the "download in progress" flag: it is non-null only between
        // here and the finally block, so a second click while a download runs does nothing.
        if (_downloadCts is not null)
            return; // already running

        _downloadCts = new CancellationTokenSource();
        DownloadProgressRow.Visibility = Visibility.Visible;
        ModelStatusRow.Visibility = Visibility.Collapsed;
        DownloadProgressBar.Value = 0;
        DownloadStatusText.Text = "Starting download…";
        // Save stays disabled until the finally block re-enables it, even on failure or cancel.
        SaveButton.IsEnabled = false;  // no saving while a download is mid-flight

        // Progress<T> captures the synchronization context it is created on, so this callback runs
        // on the UI thread and may touch controls directly.
        var progress = new Progress<DownloadProgress>(p =>
        {
            // Without a known total size only the status text is updated.
            if (p.TotalBytes > 0)
            {
                // The bar runs from 0 to 1 (Minimum/Maximum in the XAML), so this is a fraction,
                // not a percentage. For example, 11 MB of 22 MB gives 0.5. Math.Min keeps it at
                // 1.0 if more bytes arrive than the reported total.
                var pct = Math.Min(1.0, (double)p.BytesDownloaded / p.TotalBytes);
                DownloadProgressBar.Value = pct;
                double doneMb = p.BytesDownloaded / 1024.0 / 1024.0;
                double totalMb = p.TotalBytes / 1024.0 / 1024.0;
                DownloadStatusText.Text = $"{p.Status}  ({doneMb:0.0} / {totalMb:0.0} MB)";
            }
            else
            {
                DownloadStatusText.Text = p.Status;
            }
        });

        try
        {
            await SemanticModelDownloader.DownloadDefaultsAsync(progress, _downloadCts.Token);
            DownloadProgressBar.Value = 1;
            DownloadStatusText.Text = Foundation.Shell.Ui.Localization.LocalizationManager.Instance["Settings_Download_Complete_Status"];
            if (!App.IsSemanticEnabled)
            {
                MessageBox.Show(this,
                    string.Format(Foundation.Shell.Ui.Localization.LocalizationManager.Instance["Msg_ModelDownload_Success_Body"], "all-MiniLM-L6-v2 (quantized)"),
                    Foundation.Shell.Ui.Localization.LocalizationManager.Instance["Msg_ModelDownload_Success_Title"],
                    MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
        catch (OperationCanceledException)
        {
            DownloadStatusText.Text = Foundation.Shell.Ui.Localization.LocalizationManager.Instance["Settings_Download_Cancelled_Status"];
        }
        catch (Exception ex)
        {
            MessageBox.Show(this,
                string.Format(Foundation.Shell.Ui.Localization.LocalizationManager.Instance["Msg_ModelDownload_Failed_Body"], ex.Message),
                Foundation.Shell.Ui.Localization.LocalizationManager.Instance["Msg_ModelDownload_Failed_Title"],
                MessageBoxButton.OK, MessageBoxImage.Error);
            DownloadStatusText.Text = Foundation.Shell.Ui.Localization.LocalizationManager.Instance["Settings_Download_Failed_Status"];
        }
        finally
        {
            // Dispose and null in one place so the next click can start a fresh download. A Cancel
            // click landing after this point finds null and does nothing.
            _downloadCts?.Dispose();
            _downloadCts = null;
            DownloadProgressRow.Visibility = Visibility.Collapsed;
            ModelStatusRow.Visibility = Visibility.Visible;
            SaveButton.IsEnabled = true;
            // Re-evaluate after any outcome (success, cancel or failure), so the status row
            // matches what is actually on disk.
            RefreshModelStatus();
        }
    }

    private void OnCancelDownloadClick(object sender, RoutedEventArgs e)
    {
        // Cancel can race with the Dispose in the download's finally block, so an exception here
        // is swallowed.
        try { _downloadCts?.Cancel(); } catch { /* disposed concurrently */ }
    }

    private void OnAddClick(object sender, RoutedEventArgs e)
    {
        var dlg = new HandlerEditDialog(initialExtension: "", initialCommand: "") { Owner = this };
        if (dlg.ShowDialog() != true) return;
        if (string.IsNullOrWhiteSpace(dlg.Extension)) return;

        // Normalise to the stored key form (lowercase, leading dot, no
        // whitespace). Replace an existing row with the same extension
        // so the table can't end up with two competing entries.
        var ext = NormalizeExtension(dlg.Extension);
        var existing = FindByExtension(ext);
        if (existing is not null) _rows.Remove(existing);

        _rows.Add(new HandlerRow { Extension = ext, Command = dlg.Command ?? string.Empty });
        // The new row was added last, so this selects it.
        HandlerList.SelectedItem = _rows.Last();
    }

    /// <summary>
    /// The parameters are nullable because this handler is shared by the Edit button and the list's
    /// MouseDoubleClick.
    /// </summary>
    private void OnEditClick(object? sender, RoutedEventArgs? e)
    {
        if (HandlerList.SelectedItem is not HandlerRow selected) return;

        var dlg = new HandlerEditDialog(selected.Extension, selected.Command) { Owner = this };
        if (dlg.ShowDialog() != true) return;

        var ext = NormalizeExtension(dlg.Extension);

        // Extension change? Drop the old row + remove any colliding row
        // before reinserting under the new key — otherwise we'd have a
        // zombie entry under the old extension and a "duplicate" under
        // the new one.
        if (!string.Equals(ext, selected.Extension, StringComparison.OrdinalIgnoreCase))
        {
            _rows.Remove(selected);
            // Look for a collision only after removing the selected row, so renaming a row to its
            // own key can't match itself.
            var collide = FindByExtension(ext);
            if (collide is not null) _rows.Remove(collide);
            _rows.Add(new HandlerRow { Extension = ext, Command = dlg.Command ?? string.Empty });
        }
        else
        {
            // Replace in-place so the row keeps its position in the grid.
            var idx = _rows.IndexOf(selected);
            // The indexer set raises a Replace notification, so the ListView updates that single
            // row in place.
            _rows[idx] = new HandlerRow { Extension = ext, Command = dlg.Command ?? string.Empty };
        }
    }

    private void OnRemoveClick(object sender, RoutedEventArgs e)
    {
        if (HandlerList.SelectedItem is not HandlerRow selected) return;
        _rows.Remove(selected);
    }

    private void OnSaveClick(object sender, RoutedEventArgs e)
    {
        if (TryReadTag(FileActivateBox, out var fileTag) &&
            Enum.TryParse<DoubleClickAction>(fileTag, out var fa))
            _settings.FileActivateAction = fa;

        // Capture the old theme before it is overwritten, so the live Apply below only runs on an
        // actual change.
        var prevTheme = _settings.Theme;
        if (TryReadTag(ThemeBox, out var themeTag) &&
            Enum.TryParse<ThemeMode>(themeTag, out var theme))
            _settings.Theme = theme;

        // Culture is stored as a language tag string ("" = follow Windows,
        // otherwise BCP-47 like "en-US" / "fr-FR"), so it's the odd one out
        // that doesn't go through an Enum.TryParse path.
        var prevUiCulture = _settings.UiCulture ?? string.Empty;
        if (TryReadTag(LanguageBox, out var langTag))
            _settings.UiCulture = langTag ?? string.Empty;

        // Save the textboxes trimmed — empty = use bundled default
        // ("" rather than null).
        _settings.SemanticModelPath = (SemanticModelPathBox.Text ?? string.Empty).Trim();
        _settings.SemanticTokenizerPath = (SemanticTokenizerPathBox.Text ?? string.Empty).Trim();

        if (TryReadTag(WindowModeBox, out var modeTag) &&
            Enum.TryParse<WindowMode>(modeTag, out var mode))
            _settings.DefaultWindowMode = mode;
        _settings.RunInTrayOnClose = RunInTrayBox.IsChecked == true;

        // Sync the actual launch-at-login state with the toggle, but only
        // touch it when the checkbox state differs from the current one.
        var wantAutoStart = StartWithWindowsBox.IsChecked == true;
        // Compare against the live autostart state, not the stored flag, so a manual change
        // outside the app is respected.
        if (wantAutoStart != AutoStart.IsEnabled())
            AutoStart.SetEnabled(wantAutoStart);
        _settings.StartWithWindows = wantAutoStart;

        // Replace the table contents wholesale — no diffing.
        _settings.EditHandlers ??= new(StringComparer.OrdinalIgnoreCase);
        _settings.EditHandlers.Clear();
        foreach (var row in _rows)
        {
            if (!string.IsNullOrWhiteSpace(row.Extension))
            {
                // Rows are normalized again here, so ".TXT" and ".txt" collapse to one key and the
                // later row wins. Blank extensions are dropped.
                _settings.EditHandlers[NormalizeExtension(row.Extension)] = row.Command ?? string.Empty;
            }
        }

        // Only these fields are copied into the store; other stored settings are left as they are.
        SettingsStore.Update(s =>
        {
            s.FileActivateAction     = _settings.FileActivateAction;
            s.Theme                  = _settings.Theme;
            s.UiCulture              = _settings.UiCulture;
            s.SemanticModelPath      = _settings.SemanticModelPath;
            s.SemanticTokenizerPath  = _settings.SemanticTokenizerPath;
            s.DefaultWindowMode      = _settings.DefaultWindowMode;
            s.RunInTrayOnClose       = _settings.RunInTrayOnClose;
            s.StartWithWindows       = _settings.StartWithWindows;
            s.EditHandlers           = _settings.EditHandlers;
        });

        // Apply language live, but only when the culture actually changed.
        if ((_settings.UiCulture ?? string.Empty) != prevUiCulture)
        {
            // Culture and theme are applied only after the values are persisted, so a restart
            // shows the same state.
            Foundation.Shell.Ui.Localization.LocalizationManager.Instance.SetCulture(_settings.UiCulture);
        }

        // Apply the theme live, but only when the theme actually changed.
        if (_settings.Theme != prevTheme)
            ThemeManager.Apply(_settings.Theme);

        DialogResult = true;
        Close();
    }

    /// <summary>
    /// Tags are matched ordinally and case-sensitively. If nothing matches, the first item is
    /// selected: an unlisted culture such as "de-DE" shows as "Follow Windows", and an unknown enum
    /// name shows the first option.
    /// </summary>
    private static void SelectByTag(ComboBox box, string value)
    {
        foreach (var item in box.Items)
        {
            if (item is ComboBoxItem cb && string.Equals(cb.Tag as string, value, StringComparison.Ordinal))
            {
                box.SelectedItem = cb;
                return;
            }
        }
        if (box.Items.Count > 0) box.SelectedIndex = 0;
    }

    /// <summary>
    /// Returns false when nothing is selected or the tag isn't a string. Callers then leave the
    /// stored value unchanged.
    /// </summary>
    private static bool TryReadTag(ComboBox box, out string? tag)
    {
        tag = null;
        if (box.SelectedItem is ComboBoxItem cb && cb.Tag is string s) { tag = s; return true; }
        return false;
    }

    private void OnCancelClick(object sender, RoutedEventArgs e) => Close();

    private void OnTakeTourClick(object sender, RoutedEventArgs e) => IntroTour.Show(this);

    private void OnBrowseModelClick(object sender, RoutedEventArgs e)
    {
        var picked = PickFile(title: "ONNX embedding model",
                              filter: "ONNX models|*.onnx|All files|*.*",
                              startingPath: SemanticModelPathBox.Text);
        if (!string.IsNullOrEmpty(picked))
            SemanticModelPathBox.Text = picked;
    }

    private void OnWatchedFoldersClick(object sender, RoutedEventArgs e)
    {
        var dlg = new WatchedFoldersWindow { Owner = this };
        dlg.ShowDialog();
    }

    private async void OnIndexPersonalFoldersClick(object sender, RoutedEventArgs e)
    {
        var userProfile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        var candidates = new[]
        {
            Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
            Environment.GetFolderPath(Environment.SpecialFolder.MyPictures),
            Environment.GetFolderPath(Environment.SpecialFolder.MyMusic),
            Environment.GetFolderPath(Environment.SpecialFolder.MyVideos),
            Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory),
            Path.Combine(userProfile, "Downloads"),
        };

        var roots = new List<string>();
        foreach (var c in candidates)
        {
            // GetFolderPath can return an empty string for a folder that isn't present, and
            // folders may not exist on disk, so both are skipped.
            if (string.IsNullOrEmpty(c) || !Directory.Exists(c)) continue;
            // Known folders can point at the same directory, for example when Documents is
            // redirected, so duplicates are dropped case-insensitively.
            if (roots.Contains(c, StringComparer.OrdinalIgnoreCase)) continue;
            roots.Add(c);
        }

        // With no roots, the indexer is never started and the button stays enabled.
        if (roots.Count == 0)
        {
            PersonalIndexStatusText.Text = "Couldn't find any of the standard personal folders.";
            PersonalIndexStatusText.Visibility = Visibility.Visible;
            return;
        }

        // Lock the panel and surface progress while the indexer runs.
        IndexPersonalFoldersButton.IsEnabled = false;
        PersonalIndexStatusText.Text = $"Indexing {roots.Count} personal folder(s)…";
        PersonalIndexStatusText.Visibility = Visibility.Visible;

        try
        {
            // A throwaway SearchViewModel does the indexing.
            var vm = new SearchViewModel();
            // Forward the VM's status messages to the panel as it progresses.
            PropertyChangedEventHandler statusHandler = (_, args) =>
            {
                if (args.PropertyName == nameof(SearchViewModel.Status))
                    PersonalIndexStatusText.Text = vm.Status;
            };
            vm.PropertyChanged += statusHandler;
            try
            {
                await vm.IndexAsync(roots);
            }
            finally
            {
                // Detaching here stops status updates from reaching the panel after indexing ends
                // or throws.
                vm.PropertyChanged -= statusHandler;
            }
        }
        catch (Exception ex)
        {
            PersonalIndexStatusText.Text = $"Indexing failed: {ex.Message}";
        }
        finally
        {
            // Re-enabled on success or failure alike, so the user can retry.
            IndexPersonalFoldersButton.IsEnabled = true;
        }
    }

    private void OnBrowseTokenizerClick(object sender, RoutedEventArgs e)
    {
        var picked = PickFile(title: "tokenizer.json",
                              filter: "Tokenizer JSON|tokenizer.json|JSON|*.json|All files|*.*",
                              startingPath: SemanticTokenizerPathBox.Text);
        if (!string.IsNullOrEmpty(picked))
            SemanticTokenizerPathBox.Text = picked;
    }

    /// <summary>
    /// Shared OpenFileDialog launcher for the two semantic-search path
    /// fields. Seeds the initial directory from the current textbox
    /// contents so re-opening lands where the user last pointed at.
    /// </summary>
    private static string? PickFile(string title, string filter, string? startingPath)
    {
        var dlg = new Microsoft.Win32.OpenFileDialog
        {
            Title = title,
            Filter = filter,
            CheckFileExists = true,
        };
        try
        {
            // Only seed the dialog from a path that exists. Path parsing can throw on malformed
            // text, which the catch absorbs.
            if (!string.IsNullOrEmpty(startingPath) && File.Exists(startingPath))
            {
                dlg.InitialDirectory = Path.GetDirectoryName(startingPath);
                dlg.FileName = Path.GetFileName(startingPath);
            }
        }
        catch { /* malformed init path — fall through with defaults */ }
        // Returns null when the user cancels, and callers then keep the textbox unchanged.
        return dlg.ShowDialog() == true ? dlg.FileName : null;
    }

    private void OnResetClick(object sender, RoutedEventArgs e)
    {
        var editor = DefaultEditHandlers.FindBestTextEditor();
        var prompt = string.Format(
            Foundation.Shell.Ui.Localization.LocalizationManager.Instance["Msg_HandlerReset_Confirm_Body"], editor);
        var answer = MessageBox.Show(this, prompt,
            Foundation.Shell.Ui.Localization.LocalizationManager.Instance["Msg_HandlerReset_Title"], MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.OK);
        if (answer != MessageBoxResult.OK) return;

        // Reset only replaces the table shown here. Nothing is persisted until Save.
        _rows.Clear();
        foreach (var kv in DefaultEditHandlers.Build())
            _rows.Add(new HandlerRow { Extension = kv.Key, Command = kv.Value });
    }

    private HandlerRow? FindByExtension(string ext)
    {
        foreach (var row in _rows)
            if (string.Equals(row.Extension, ext, StringComparison.OrdinalIgnoreCase))
                return row;
        return null;
    }

    private static string NormalizeExtension(string raw)
    {
        // Blank input is returned as-is (null becomes ""), not given a dot, so Save can skip it.
        if (string.IsNullOrWhiteSpace(raw)) return raw ?? string.Empty;
        var trimmed = raw.Trim().ToLowerInvariant();
        // For example, " TXT " becomes ".txt" and "md" becomes ".md". Input that already has a
        // leading dot is only trimmed and lowercased.
        return trimmed.StartsWith('.') ? trimmed : "." + trimmed;
    }

    /// <summary>
    /// Mirror RegisterHotKey modifier bits back into a friendly
    /// "Win+Alt+R" string for the status line — keeps the displayed
    /// hotkey in sync with whatever the user actually configured.
    /// </summary>
    private static string FormatHotkey(uint modifiers, uint vkey)
    {
        var parts = new List<string>();
        // These are the RegisterHotKey modifier bits: 0x8 Win, 0x2 Ctrl, 0x1 Alt, 0x4 Shift.
        // Output order is fixed, so modifiers 0x9 with vkey 0x52 gives "Win+Alt+R".
        if ((modifiers & 0x0008u) != 0) parts.Add("Win");
        if ((modifiers & 0x0002u) != 0) parts.Add("Ctrl");
        if ((modifiers & 0x0001u) != 0) parts.Add("Alt");
        if ((modifiers & 0x0004u) != 0) parts.Add("Shift");
        // Virtual-key codes for 0–9 and A–Z equal their ASCII characters. Any other key is shown
        // as hex, for example 0x70 becomes "VK70".
        var key = vkey is >= 0x30 and <= 0x39 ? ((char)vkey).ToString()
                : vkey is >= 0x41 and <= 0x5A ? ((char)vkey).ToString()
                : $"VK{vkey:X}";
        parts.Add(key);
        return string.Join("+", parts);
    }
}
