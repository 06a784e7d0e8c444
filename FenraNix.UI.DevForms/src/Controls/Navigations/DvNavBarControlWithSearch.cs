/*
 * Wraps a DvNavBarControl in a panel with a hidden search box docked above it that filters groups
 * and items by caption. Typing a single printable key in the nav bar opens the search box and
 * carries that key into it. Escape clears the text, hides the box and returns focus to the nav
 * bar. Each text change recomputes the visibility of every group and item inside a batch update.
 * When exactly one group stays visible, it is expanded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Navigations;
using FenraNix.UI.DevForms.Controls.Editors;
using FenraNix.UI.WinForms.Controls;

namespace FenraNix.UI.DevForms.Controls.Navigations
{
    public class DvNavBarControlWithSearch : Panel, INavBarControl
    {
        /// <summary>
        /// Holds the key typed in the nav bar between its KeyDown and the search box's GotFocus,
        /// which appends it to the text and clears it.
        /// </summary>
        private string _setSearchTextOnFocus;

        private Control SearchPanel { get; }
        private DvTextEdit SearchTextBox { get; }

        private INavBarControl NavBar { get; }
        public bool FindPanelVisible { get => SearchPanel.Visible; set => SearchPanel.Visible = value; }

        IList<INavBarGroup> INavBarControl.Groups => NavBar.Groups;
        public INavBarItem ActiveItem { get => NavBar.ActiveItem; set => NavBar.ActiveItem = value; }
        public IControlVisualController VisualController { get; }

        public DvNavBarControlWithSearch()
        {
            VisualController = new WinFormsControlInfo(this);
            NavBar = new DvNavBarControl() { Dock = DockStyle.Fill };
            Controls.Add((Control)NavBar);

            SearchPanel = new Panel()
            {
                Visible = false,
                AutoSize = true,
                Dock = DockStyle.Top,
                Padding = new Padding(5, 0, 5, 0),
            };
            SearchTextBox = new DvTextEdit() { Dock = DockStyle.Top };
            SearchPanel.Controls.Add(SearchTextBox);
            Controls.Add(SearchPanel);

            ((Control)NavBar).KeyDown += (s, e) =>
            {
                // Escape is left to the PreviewKeyDown handlers so it never opens the search box.
                if (e.KeyData == Keys.Escape)
                    return;

                var keysConverter = new KeysConverter();
                _setSearchTextOnFocus = keysConverter.ConvertToString(e.KeyData);
                // Only one-character key names pass. "A" opens search, while "F5" or "Shift+A" are
                // longer, so they are dropped and nothing opens.
                if (_setSearchTextOnFocus?.Length != 1)
                {
                    _setSearchTextOnFocus = null;
                    return;
                }

                SearchPanel.Visible = true;
                SearchTextBox.Focus();
            };
            ((Control)NavBar).PreviewKeyDown += (s, e) =>
            {
                // Only clears when there is search text, so Escape in an unfiltered nav bar is
                // left alone.
                if (e.KeyData == Keys.Escape && !string.IsNullOrWhiteSpace(SearchTextBox.Text) && e.Modifiers == Keys.None)
                {
                    SearchTextBox.Text = string.Empty;
                    SearchPanel.Visible = false;
                    ((Control)NavBar).Focus();
                }
            };

            SearchTextBox.PreviewKeyDown += (s, e) =>
            {
                if (e.KeyData == Keys.Escape)
                {
                    SearchTextBox.Text = string.Empty;
                    SearchPanel.Visible = false;
                    ((Control)NavBar).Focus();
                }
            };
            SearchTextBox.TextChanged += (s, e) =>
            {
                // Matching is case-insensitive substring matching on the trimmed text. An empty
                // filter makes every group and item visible again.
                var filter = SearchTextBox.Text.ToLower().Trim();

                var groupsCount = 0;

                // The try/finally makes EndUpdate run even if setting visibility throws, so the
                // nav bar is never left mid-update.
                try
                {
                    (NavBar as IControlWithBatchUpdate)?.BeginUpdate();
                    foreach (var group in NavBar.Groups)
                    {
                        // A group whose caption matches shows all its items. With filter "rep", a
                        // group "Reports" shows everything, while a group "Admin" shows only an
                        // item such as "Report list". It stays visible only if at least one item
                        // matched.
                        var autoShowChildrens = string.IsNullOrEmpty(filter) || group.Caption?.ToLower().Contains(filter) == true;

                        foreach (var item in group.Items)
                            item.IsVisible = autoShowChildrens || item.Caption?.ToLower().Contains(filter) == true;

                        var groupVisible = autoShowChildrens || group.Items.Any(x => x.IsVisible);
                        group.IsVisible = groupVisible;
                        if (groupVisible)
                            groupsCount++;
                    }
                }
                finally
                {
                    (NavBar as IControlWithBatchUpdate)?.EndUpdate();
                }

                // Runs after EndUpdate. Exactly one visible group is guaranteed here, so First
                // cannot fail.
                if (groupsCount == 1)
                    NavBar.Groups.First(x => x.IsVisible).Expanded = true;
            };
            SearchTextBox.GotFocus += (s, e) =>
            {
                SearchPanel.Visible = true;
                // Leading spaces are trimmed before the pending key is appended, and the key is
                // cleared so a later refocus does not add it again.
                SearchTextBox.Text = SearchTextBox.Text.TrimStart() + (_setSearchTextOnFocus ?? string.Empty);
                _setSearchTextOnFocus = null;

                // The caret move is queued with BeginInvoke, so it runs after the current focus
                // event has returned.
                SearchTextBox.BeginInvoke(new Action(() => SearchTextBox.SelectionStart = SearchTextBox.Text.Length));
            };
            // The box stays open on focus loss only while it still holds a filter, so an active
            // filter remains visible and editable.
            SearchTextBox.LostFocus += (s, e) => { SearchPanel.Visible = !string.IsNullOrWhiteSpace(SearchTextBox.Text); };
        }

        public INavBarGroup CreateGroup() => NavBar.CreateGroup();
        public INavBarItem CreateItem() => NavBar.CreateItem();

        /// <summary>
        /// These calls do nothing if the nav bar does not implement IControlWithBatchUpdate.
        /// </summary>
        public void BeginUpdate() => (NavBar as IControlWithBatchUpdate)?.BeginUpdate();
        public void EndUpdate() => (NavBar as IControlWithBatchUpdate)?.EndUpdate();
    }
}
