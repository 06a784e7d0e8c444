/*
 * A search box that runs SearchCommand with the typed text and shows whether a filter is active.
 * In local mode the command runs at once on each change. In the other mode each change cancels the
 * previous pending search and waits 500 ms before running the command on a pool thread, so only
 * the last text typed in a burst is searched. Switching IsFilterActive to false, for example
 * through the cancel button, empties the search box.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace VPhone.Controls
{
    /// <summary>
    /// Interaction logic for SearchPanel.xaml
    /// </summary>
    public partial class SearchPanel : UserControl
    {
        /// <summary>
        /// Token source of the pending delayed search. It is replaced on each non-local search
        /// after the previous one is cancelled.
        /// </summary>
        private CancellationTokenSource m_cts;

        public static readonly DependencyProperty SearchCommandProperty = DependencyProperty.Register(
           "SearchCommand",
           typeof(ICommand),
           typeof(SearchPanel));
        public static readonly DependencyProperty RefreshCommandProperty = DependencyProperty.Register(
           "RefreshCommand",
           typeof(ICommand),
           typeof(SearchPanel));
        /// <summary>
        /// The change callback clears the box whenever this becomes false.
        /// </summary>
        public static readonly DependencyProperty IsFilterActiveProperty = DependencyProperty.Register(
            "IsFilterActive",
            typeof(bool),
            typeof(SearchPanel),
            new PropertyMetadata(false, OnIsFilterActivePropertyChanged));
        public static readonly DependencyProperty IsLocalSearchProperty = DependencyProperty.Register(
            "IsLocalSearch",
            typeof(bool),
            typeof(SearchPanel),
            new PropertyMetadata(false));

        public ICommand SearchCommand
        {
            get { return (ICommand)GetValue(SearchCommandProperty); }
            set { SetValue(SearchCommandProperty, value); }
        }
        public ICommand RefreshCommand
        {
            get { return (ICommand)GetValue(RefreshCommandProperty); }
            set { SetValue(RefreshCommandProperty, value); }
        }
        public bool IsFilterActive
        {
            get { return (bool)GetValue(IsFilterActiveProperty); }
            set { SetValue(IsFilterActiveProperty, value); }
        }
        public bool IsLocalSearch
        {
            get { return (bool)GetValue(IsLocalSearchProperty); }
            set { SetValue(IsLocalSearchProperty, value); }
        }

        public SearchPanel()
        {
            InitializeComponent();
        }

        private static void OnIsFilterActivePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var control = sender as SearchPanel;
            if (control == null)
                return;

            // Clearing the box raises TextChanged, and Search then sets IsFilterActive to false
            // again. Since the value does not change, this callback is not raised a second time.
            if (!control.IsFilterActive)
                control.TB_Search.Text = null;
        }

        #region UI Events

        private void B_Cancel_Click(object sender, RoutedEventArgs e)
        {
            IsFilterActive = false;
        }
        private void TB_Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox == null)
                return;

            Search(textBox.Text);
        }
        private void TB_Search_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                Search(this.TB_Search.Text);
        }

        private void Search(string condition)
        {
            // "ab" sets the filter active; empty text sets it inactive, which also clears the box
            // through the change callback.
            IsFilterActive = condition.Length > 0;

            if (IsLocalSearch)
            {
                if (SearchCommand != null && SearchCommand.CanExecute(condition))
                    SearchCommand.Execute(condition);
            }
            else
            {
                // Cancelling the old source makes its task skip execution. For example, "a" then
                // "ab" within 500 ms runs the command only for "ab".
                if (m_cts != null)
                    m_cts.Cancel();

                m_cts = new CancellationTokenSource();
                var ct = m_cts.Token;

                // The command is read here on the UI thread. The task must use this copy, because
                // a dependency property can only be read on the thread that owns the control.
                var command = SearchCommand;
                Task.Factory.StartNew(() =>
                {
                    Thread.Sleep(500);

                    // Passing ct to StartNew skips a task cancelled before it starts. This check
                    // catches a cancel that arrives during the sleep.
                    if (!ct.IsCancellationRequested && command != null && command.CanExecute(condition))
                        command.Execute(condition);
                }, ct);
            }
        }

        #endregion
    }
}
