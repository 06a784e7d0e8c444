using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Foundation.Shell.Ui
{
    /// <summary>Bottom command‑bar strip: quick‑launch buttons above a
    /// <c>PS1&gt;</c> command box. Buttons run directly; the box runs typed/pasted commands
    /// with basic history (Up/Down). Runs through <see cref="CustomCommandUi.Run"/>.</summary>
    public partial class CommandBar : UserControl
    {
        /// <summary>
        /// Null until Initialize runs; every use goes through ?.Invoke(), so clicks before wiring
        /// pass a null context instead of throwing.
        /// </summary>
        private Func<CommandContext> _contextFactory;
        private Window _owner;

        // Run history for the PS1> box — Up/Down recall.
        // Kept for the session only (no file persistence).
        private readonly List<string> _cmdHistory = new();
        /// <summary>
        /// -1 is the live sentinel: the box shows fresh input, not a recalled entry. Any value from
        /// 0 to Count-1 points at the entry on display.
        /// </summary>
        private int _cmdHistoryIndex = -1;

        // Tab-completion state: candidate names for the token being completed. Cycles on repeated
        // Tab; reset whenever a key other than Tab is pressed.
        private string[] _tabMatches;
        private int _tabIndex = -1;
        /// <summary>
        /// Text up to and including the last space, kept fixed while Tab cycles, so only the final
        /// token is replaced.
        /// </summary>
        private string _tabHead;

        public CommandBar()
        {
            InitializeComponent();
        }

        /// <summary>Wires the shared context factory and the owner window used for dialogs / owned windows.</summary>
        public void Initialize(Func<CommandContext> contextFactory, Window owner)
        {
            _contextFactory = contextFactory;
            _owner = owner;
            Refresh();
        }

        /// <summary>Re-reads the quick commands. Reassigning ItemsSource re-creates the buttons
        /// even though the collection object is the same.</summary>
        public void Refresh()
        {
            // Clearing first forces the ItemsControl to rebuild its buttons; assigning the same
            // reference again would not.
            CommandButtons.ItemsSource = null;
            CommandButtons.ItemsSource = CustomCommandUi.Commands;
        }

        /// <summary>Pre-fills the type bar with a command (e.g. a Convert recipe expansion) and
        /// puts the caret at the end, ready for edit-and-Enter. Does not run anything.</summary>
        public void Prefill(string command)
        {
            CommandBox.Text = command ?? string.Empty;
            CommandBox.Focus();
            // Set after Focus so the caret lands at the end rather than where focus placement puts
            // it.
            CommandBox.CaretIndex = CommandBox.Text.Length;
        }

        private void OnCommandButtonClick(object sender, RoutedEventArgs e)
        {
            if (sender is Button { Tag: CustomCommand cmd })
                CustomCommandUi.Run(cmd, _contextFactory?.Invoke(), _owner);
        }

        private void OnHelpClick(object sender, RoutedEventArgs e)
        {
            HelpPopup.IsOpen = !HelpPopup.IsOpen;
        }

        /// <summary>Executes whatever is typed in the box through the same pipeline QuickCommand
        /// buttons use, remembering it in history.</summary>
        private void OnCommandBoxKeyDown(object sender, KeyEventArgs e)
        {
            // Any key that isn't Tab itself breaks the cached-candidates cycle so the next Tab
            // rebuilds from the (new) prefix.
            if (e.Key != Key.Tab) _tabMatches = null;

            switch (e.Key)
            {
                case Key.Enter:
                    var typed = (CommandBox.Text ?? string.Empty).Trim();
                    // Blank or whitespace-only input is not handled here, so nothing is recorded
                    // or run.
                    if (typed.Length == 0) return;
                    e.Handled = true;
                    // Repeats of the last command are not stored twice, so Up after running "dir"
                    // twice gives one "dir", not two.
                    if (_cmdHistory.Count == 0 || _cmdHistory[^1] != typed) _cmdHistory.Add(typed);
                    _cmdHistoryIndex = -1;
                    CommandBox.Clear();
                    // Name and Program are both the typed text; RunInShell hands the whole line to
                    // the shell to parse.
                    CustomCommandUi.Run(new CustomCommand { Name = typed, Program = typed, RunInShell = true },
                                        _contextFactory?.Invoke(), _owner);
                    break;
                case Key.Up:
                    e.Handled = true;
                    HistoryStep(-1);
                    break;
                case Key.Down:
                    e.Handled = true;
                    HistoryStep(+1);
                    break;
                case Key.Tab:
                    e.Handled = true;
                    // Shift+Tab cycles backwards through the same candidates.
                    TabComplete(forward: (Keyboard.Modifiers & ModifierKeys.Shift) == 0);
                    break;
            }
        }

        /// <summary>Up/Down recall with a live sentinel (index -1): Down past the newest entry
        /// returns to an empty box.</summary>
        private void HistoryStep(int delta)
        {
            if (_cmdHistory.Count == 0) return;
            // Down from the live sentinel has nothing newer to show, so the box is left as typed.
            if (_cmdHistoryIndex == -1 && delta > 0) return;

            if (_cmdHistoryIndex == -1)
                _cmdHistoryIndex = delta < 0 ? _cmdHistory.Count - 1 : -1;
            else
                _cmdHistoryIndex += delta;

            // Up past the oldest entry clamps to index 0 rather than wrapping.
            if (_cmdHistoryIndex < 0) _cmdHistoryIndex = 0;
            // Down past the newest entry goes back to the sentinel and an empty box.
            if (_cmdHistoryIndex >= _cmdHistory.Count)
            {
                _cmdHistoryIndex = -1;
                CommandBox.Clear();
            }
            else
            {
                CommandBox.Text = _cmdHistory[_cmdHistoryIndex];
                CommandBox.CaretIndex = CommandBox.Text.Length;
            }
        }

        /// <summary>Tab-completes the last space-separated token against the active pane's directory
        /// listing. Matches are sorted alphabetically (case-insensitive); the first press picks the
        /// first one and repeated Tabs cycle through them. With no matches nothing changes, but the
        /// Tab is still consumed rather than moving focus.</summary>
        private void TabComplete(bool forward)
        {
            if (_tabMatches == null)
            {
                var text = CommandBox.Text ?? string.Empty;
                var sp = text.LastIndexOf(' ');
                _tabHead = sp >= 0 ? text.Substring(0, sp + 1) : string.Empty;
                // Quotes are stripped so a half-typed "My Fi still matches My File.txt.
                var token = (sp >= 0 ? text.Substring(sp + 1) : text).Trim('"');
                var dir = _contextFactory?.Invoke()?.Directory;
                // With no current directory the cache stays null, so the next Tab tries again.
                if (string.IsNullOrEmpty(dir)) return;
                try
                {
                    _tabMatches = System.IO.Directory.EnumerateFileSystemEntries(dir)
                        .Select(System.IO.Path.GetFileName)
                        .Where(n => !string.IsNullOrEmpty(n) && n.StartsWith(token, StringComparison.OrdinalIgnoreCase))
                        .OrderBy(n => n, StringComparer.OrdinalIgnoreCase)
                        .ToArray();
                }
                catch { _tabMatches = null; return; }

                if (_tabMatches == null || _tabMatches.Length == 0) { _tabMatches = null; return; }
                _tabIndex = forward ? 0 : _tabMatches.Length - 1;
            }
            else
            {
                // Adding Length before the modulo keeps the index non-negative when stepping back
                // from 0. With 3 matches: (0 - 1 + 3) % 3 = 2.
                _tabIndex = (_tabIndex + (forward ? 1 : -1) + _tabMatches.Length) % _tabMatches.Length;
            }

            var pick = _tabMatches[_tabIndex];
            var quoted = pick.Contains(' ') ? "\"" + pick + "\"" : pick;
            CommandBox.Text = _tabHead + quoted;  // quotes re-added so cmd /C tokenizes right
            CommandBox.CaretIndex = CommandBox.Text.Length;
        }
    }
}
