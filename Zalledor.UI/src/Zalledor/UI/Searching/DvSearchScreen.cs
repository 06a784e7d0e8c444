/*
 * Runs a live search over the available groups and lets the user take one result back to the
 * caller. Each text change calls Search, which rebuilds the list box with one Item per result and
 * selects the first. Enter or a double click goes through Pick, which keeps the selected item's
 * result and closes only when there is one. The group list is fixed once the form is built.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Zalledor.Searching;

namespace Zalledor.UI.Searching
{
    /// <summary>
    /// The search screen: the text typed is searched in every group; Enter or a double click
    /// picks the focused result (SelectedResult) and closes the screen, Escape closes it with none.
    /// Groups that say they are not available are left out.
    /// </summary>
    public class DvSearchScreen : Form
    {
        private readonly IList<ISearchGroup> m_groups;
        private readonly TextBox m_query = new TextBox { Dock = DockStyle.Top };
        private readonly ListBox m_results = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };

        public ISearchResult SelectedResult { get; private set; }

        public DvSearchScreen(IEnumerable<ISearchGroup> groups)
        {
            // Groups that do not implement IAllarenSearchGroup are always kept. ToList snapshots
            // Available here, so a group that changes its availability later is neither added nor
            // dropped.
            m_groups = groups.Where(x => !(x is IAllarenSearchGroup g) || g.Available).ToList();

            Text = "Search";
            StartPosition = FormStartPosition.CenterScreen;
            Width = 600;
            Height = 400;
            // KeyPreview lets the form's KeyDown see Enter and Escape before the focused text box
            // or list box does.
            KeyPreview = true;
            // The Fill list is added before the Top text box so that docking lays out the text box
            // first and the list takes the space left below it.
            Controls.Add(m_results);
            Controls.Add(m_query);

            m_query.TextChanged += (s, e) => Search(m_query.Text);
            m_results.DoubleClick += (s, e) => Pick();
            KeyDown += OnKeyDown;
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Enter:
                    Pick();
                    e.Handled = true;
                    break;
                case Keys.Escape:
                    Close();
                    e.Handled = true;
                    break;
                // Down moves focus into the list only when there are results. Otherwise the key is
                // left for the text box.
                case Keys.Down when m_query.Focused && m_results.Items.Count > 0:
                    m_results.Focus();
                    e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// Lists the results of the groups in their order, each under its group's title.
        /// </summary>
        private void Search(string query)
        {
            m_results.BeginUpdate();
            try
            {
                m_results.Items.Clear();
                // A blank query leaves the list empty. The finally block still runs EndUpdate on
                // this early return.
                if (string.IsNullOrWhiteSpace(query))
                    return;

                foreach (var group in m_groups)
                    foreach (var result in group.Search(query) ?? new List<ISearchResult>())
                        m_results.Items.Add(new Item(group, result));

                if (m_results.Items.Count > 0)
                    m_results.SelectedIndex = 0;
            }
            finally
            {
                m_results.EndUpdate();
            }
        }

        private void Pick()
        {
            // With nothing selected, SelectedResult is reset to null and the form stays open.
            SelectedResult = (m_results.SelectedItem as Item)?.Result;
            if (SelectedResult != null)
                Close();
        }

        private sealed class Item
        {
            public ISearchGroup Group { get; }
            public ISearchResult Result { get; }

            public Item(ISearchGroup group, ISearchResult result)
            {
                Group = group;
                Result = result;
            }

            /// <summary>
            /// The list box shows this text, for example "Clients: Item 7" with an empty
            /// description, or "Clients: Item 7 - note" with one.
            /// </summary>
            public override string ToString()
                => Group.Title + ": " + Result.Title + (string.IsNullOrEmpty(Result.Description) ? string.Empty : " - " + Result.Description);
        }
    }
}
