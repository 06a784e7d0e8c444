/*
 * A popup showing a menu with a breadcrumb path for moving through nested menu groups. The first
 * path entry, the given title or "Menu" linked to "Root", is never removed. Choosing a button
 * closes the window before running the button's action. Choosing a group moves into it. Clicking a
 * breadcrumb resolves its link back to a navigation step. Each navigation rebuilds the menu from
 * the group's items, or from the top-level sections when the group is null.
 */
using System;
using System.Collections.Generic;
using FenraNix.UI.Annotations;
using FenraNix.UI.BlazorForms.Controls.Menus;
using FenraNix.UI.Components;
using FenraNix.UI.Controls.Menus;
using FenraNix.UI.Runtime;
using FenraNix.Utils;

namespace FenraNix.UI.BlazorForms.Windows
{
    [UIWindow(UIWindowType.PopupWindow)]
    [UIControlSetting("HasCloseButton", true)]
    [UIWindowEvents(OnClosed = nameof(OnClosed))]
    internal class PopupMenuScreen : ILinkResolver
    {
        private readonly IList<MenuSourceItem> _sections;

        [UIInject]
        public ISectionController Section { get; set; }

        [UILayout(24, RowSizeMode = SizeMode.Fit), UILabel(false)]
        [UIControl]
        public MenuControl Menu { get; }

        [UILayout(20), UICrumbBar(DisplayMember = nameof(ValueTuple<string, object>.Item1), LinkMember = nameof(ValueTuple<string, object>.Item2))]
        public IList<(string, object)> Path { get; } = new List<(string, object)>();

        public PopupMenuScreen(IList<MenuSourceItem> sections, string title)
        {
            _sections = sections;
            Path.Add((title ?? "Menu", "Root"));

            Menu = new MenuControl
            {
                ItemExecutor = Execute
            };
            // Shows the top-level sections at once, before any user action.
            Navigate(null);
        }

        private void Execute(MenuSourceItem item)
        {
            if (item is MenuSourceButton btn)
            {
                // The window is closed before OnClick runs, so any window the click opens is not
                // under this popup.
                UIManager.CloseWindow(this);
                btn.OnClick(Menu);
            }
            else
            {
                // Any item that is not a button must be a group; another item type makes this cast
                // throw.
                Navigate((MenuSourceGroup)item);
            }
        }

        UIAction ILinkResolver.Resolve(object link)
        {
            // "Root" is the link stored in the first path entry; links the popup does not
            // recognise resolve to null.
            if (Equals(link, "Root"))
                return (UIAction)new Action(() => Navigate(null));
            if (link is MenuSourceGroup group)
                return (UIAction)new Action(() => Navigate(group));

            return null;
        }
        private void Navigate(MenuSourceGroup group)
        {
            if (group == null)
            {
                while (Path.Count > 1)
                    Path.RemoveAt(Path.Count - 1);
            }
            else
            {
                // A group already in the path truncates everything after it, and a new group is
                // appended. Example: with [Root, A, B], choosing A leaves [Root, A], and choosing
                // C gives [Root, A, B, C].
                var index = Path.IndexOf(x => x.Item2 == group);
                if (index < 0)
                {
                    Path.Add((group.Caption, group));
                }
                else
                {
                    while (Path.Count > index + 1)
                        Path.RemoveAt(Path.Count - 1);
                }
            }

            Menu.Rebuild(group?.Items ?? _sections);
            // Asks the injected section, when there is one, to refresh so the new path and menu
            // are shown.
            Section?.RequestRefresh();
        }

        public void OnClosed()
        {
            // Releases the menu's bindings when the window closes.
            Menu.ClearBindings();
        }
    }
}
