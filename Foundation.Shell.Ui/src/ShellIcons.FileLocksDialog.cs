using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Foundation.Shell.Ui.Localization;

namespace Foundation.Shell.Ui
{
    /// <summary>
    /// Code-behind for <c>FileLocksDialog.xaml</c>. Owns a
    /// background-populated <see cref="Locks"/> observable so the
    /// grid updates as the (async) Restart Manager query completes,
    /// then gates per-row End-Task buttons on
    /// <see cref="ProcessLockInfo.IsCritical"/> so we never offer to
    /// kill csrss / winlogon / lsass.
    ///
    /// Re-entry pattern: the window's Loaded event triggers the
    /// first scan; the Refresh button + F5 re-trigger it. End-Task
    /// auto-refreshes after each kill attempt — after a successful
    /// kill the lock has usually evaporated, so the user sees
    /// "no locks" right after confirming the kill, instead of stale data.
    /// </summary>
    public partial class FileLocksDialog : Window
    {
        private readonly string _targetPath;

        /// <summary>
        /// Observable backing the ListView. UI workers (Loaded handler,
        /// Refresh, after-end-task) marshal their list swaps back to the
        /// UI thread before touching this so the bindings stay coherent.
        /// </summary>
        public ObservableCollection<LockRowViewModel> Locks { get; } = new();

        public FileLocksDialog(string path)
        {
            InitializeComponent();

            // A null path is kept as empty and still passed to GetLocks. What that call does with
            // it depends on ProcessLockService.
            _targetPath = path ?? string.Empty;
            HeaderPath.Text = string.IsNullOrEmpty(_targetPath) ? "(unknown path)" : _targetPath;
            HeaderSummary.Text = "Checking…";
            EmptyState.Text = "Checking which processes have a handle on this file…";
            EmptyState.Visibility = Visibility.Visible;

            // Run the first scan asynchronously — Restart Manager
            // sessions can take a while on a busy box, and we
            // don't want to freeze the window while it shows.
            Loaded += async (_, _) => await RefreshAsync();
        }

        private async Task RefreshAsync()
        {
            HeaderSummary.Text = "Checking…";
            EmptyState.Text = "Checking which processes have a handle on this file…";
            // On a refresh the previous rows stay visible until the new scan finishes, and the
            // empty-state note is shown only when there were no rows.
            EmptyState.Visibility = Locks.Count == 0
                ? Visibility.Visible
                : Visibility.Collapsed;

            IReadOnlyList<ProcessLockInfo> scanResult;
            try
            {
                string capturedPath = _targetPath;
                // A scan exception clears the rows and shows the error message instead of the
                // summary, so a failed query is not reported as an unlocked file.
                scanResult = await Task.Run(() => ProcessLockService.GetLocks(capturedPath));
            }
            catch (Exception ex)
            {
                Locks.Clear();
                HeaderSummary.Text = "Could not check which processes hold this file open.";
                EmptyState.Text = "Could not check which processes hold this file open.\n\n" + ex.Message;
                EmptyState.Visibility = Visibility.Visible;
                return;
            }

            // Clear and Add run after the await, back on the UI thread's context. The ListView's
            // bound collection is therefore only changed from the UI thread.
            Locks.Clear();
            foreach (ProcessLockInfo info in scanResult)
            {
                Locks.Add(new LockRowViewModel(info));
            }

            UpdateSummary();
        }

        /// <summary>
        /// Recompute the header summary + empty-state message based on
        /// the current Locks collection. Lightweight — called after
        /// every scan.
        /// </summary>
        private void UpdateSummary()
        {
            if (Locks.Count == 0)
            {
                HeaderSummary.Text = "Nothing is holding this file open.";
                EmptyState.Text = "Nothing is holding this file open.\n\nOperations like delete, move, and rename should succeed. If they don't, the lock may live below the Restart Manager's reach (kernel driver, AV scanner, removable-volume cache).";
                EmptyState.Visibility = Visibility.Visible;
                return;
            }

            EmptyState.Visibility = Visibility.Collapsed;
            HeaderSummary.Text = Locks.Count == 1
                ? "1 process is holding this file open."
                : $"{Locks.Count} processes are holding this file open.";
        }

        // ---- Header button handlers -----------------------------------

        private async void OnRefreshClick(object sender, RoutedEventArgs e)
        {
            // Refresh clicks and F5 can overlap. Each finished scan clears and refills Locks, so
            // the last scan to finish determines what is shown.
            await RefreshAsync();
        }

        private void OnCloseClick(object sender, RoutedEventArgs e) => Close();

        // ---- Per-row End Task -----------------------------------------

        private async void OnEndTaskClick(object sender, RoutedEventArgs e)
        {
            // The handler depends on the XAML setting each button's Tag to its row view-model. A
            // button without that Tag does nothing.
            if (sender is not Button btn) return;
            if (btn.Tag is not LockRowViewModel vm) return;
            // Belt-and-braces — the XAML already disables critical rows.
            if (!vm.CanEndTask) return;

            // Confirm with the user. Services get different phrasing
            // because killing the host process also stops any
            // unrelated services running in the same svchost.exe.
            string prompt = string.Format(
                LocalizationManager.Instance[vm.IsService ? "Msg_EndTask_Service_Body" : "Msg_EndTask_Process_Body"],
                vm.ProcessName, vm.ProcessId);
            var answer = MessageBox.Show(
                this,
                prompt,
                LocalizationManager.Instance["FileLocks_EndTask_Button"],
                MessageBoxButton.OKCancel,
                MessageBoxImage.Warning);
            if (answer != MessageBoxResult.OK) return;

            try
            {
                // Kill(false) calls TerminateProcess. There is
                // no graceful path that actually works on Windows for
                // arbitrary Restart-Manager-enumerated targets — most
                // services have no window to receive WM_CLOSE.
                using var p = Process.GetProcessById(vm.ProcessId);
                // Kill(false) ends only this PID and leaves its child processes running. If the
                // process has already exited, GetProcessById throws ArgumentException, which is
                // caught below.
                p.Kill(entireProcessTree: false);
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    this,
                    string.Format(LocalizationManager.Instance["Msg_EndTask_Failed_Body"], vm.ProcessName, vm.ProcessId, ex.Message),
                    LocalizationManager.Instance["FileLocks_EndTask_Button"],
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }

            // Refresh regardless — even on failure, the lock might
            // have moved or self-released during the failed kill
            // attempt. Better to show fresh state than block the user.
            await RefreshAsync();
        }

        // ---- Window-level keyboard -----------------------------------

        private void OnWindowPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Enter
                && !(System.Windows.Input.Keyboard.FocusedElement is System.Windows.Controls.TextBox))
            {
                e.Handled = true;
                Close();
            }
            else if (e.Key == System.Windows.Input.Key.F5)
            {
                e.Handled = true;
                // The task is discarded, so if RefreshAsync faults after a scan, the exception is
                // not observed here.
                _ = RefreshAsync();
            }
        }
    }

    /// <summary>
    /// Per-row view-model wrapper over <see cref="ProcessLockInfo"/>
    /// that adds the formatted bits of the UI (the app-type label,
    /// the End-Task enabled flag) so the XAML can use plain
    /// bindings instead of value converters for each rule.
    /// </summary>
    public sealed class LockRowViewModel
    {
        private readonly ProcessLockInfo _info;

        public LockRowViewModel(ProcessLockInfo info)
        {
            _info = info ?? throw new ArgumentNullException(nameof(info));
        }

        /// <summary>PID — shown in the right-aligned column.</summary>
        public int ProcessId => _info.ProcessId;

        /// <summary>App-friendly name. Falls back to "(unknown)", never empty, so empty rows in the ListView look deliberate.</summary>
        public string ProcessName
        {
            get
            {
                // A null or empty name becomes "(unknown)", so the Process column is never blank.
                return string.IsNullOrEmpty(_info.ProcessName) ? "(unknown)" : _info.ProcessName;
            }
        }

        /// <summary>
        /// Display label for the App Type column.
        /// </summary>
        public string AppTypeDisplay
        {
            get
            {
                // MainWindow and OtherWindow both map to "App". Any AppType not listed falls
                // through to "Process".
                return _info.AppType switch
                {
                    ProcessLockAppType.MainWindow  => "App",
                    ProcessLockAppType.OtherWindow => "App",
                    ProcessLockAppType.Service     => string.IsNullOrEmpty(_info.ServiceShortName)
                                                          ? "Service"
                                                          : "Service (" + _info.ServiceShortName + ")",
                    ProcessLockAppType.Explorer    => "Explorer",
                    ProcessLockAppType.Console     => "Console",
                    ProcessLockAppType.Critical    => "Critical",
                    _                              => "Process",
                };
            }
        }

        /// <summary>
        /// End-Task button gating per row. Critical procs always
        /// disabled, otherwise allowed regardless of app type — service
        /// PIDs are valid Kill targets (kills the svchost host, which
        /// stops any service sharing that host, but that's the same
        /// downside as killing from a regular PID-based approach).
        /// </summary>
        public bool IsService => _info.AppType == ProcessLockAppType.Service;

        /// <summary>
        /// A critical process can never be ended from this dialog, whatever its app type.
        /// </summary>
        public bool CanEndTask => !_info.IsCritical && _info.ProcessId > 0;

        /// <summary>Tooltip text for the End-Task button state. The Critical reason is verbose on purpose — the user needs to know why the button is disabled.</summary>
        public string EndTaskTooltip => _info.IsCritical
            ? "Critical system process — terminating would crash the OS"
            : (IsService ? "Stop the service hosting this handle" : "Force the process to terminate");
    }
}
