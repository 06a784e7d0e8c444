using System.Collections.Generic;
using System.Linq;
using FenraNix.UI.Controls.Menus;

namespace FenraNix.UI.Controls.Ribbons
{
    /// <summary>
    /// Keeps a ribbon in step with the merged menu of its window: one page (captioned as the
    /// owner) with a group per menu section and a button per menu button, and a page per menu
    /// group (a command tree's page) with a group per group in it and one of its own buttons.
    /// Each Synchronize replaces what the previous one put in the ribbon, unless it shows the same
    /// buttons: they then only take their captions and states.
    /// </summary>
    public class RibbonSynchManager
    {
        private readonly object _owner;
        private readonly IRibbonControl _ribbon;
        private readonly List<IRibbonPage> _pages = new List<IRibbonPage>();
        private readonly List<IRibbonItem> _items = new List<IRibbonItem>();
        private readonly List<MenuSourceButton> _buttons = new List<MenuSourceButton>();

        public RibbonSynchManager(object owner, IRibbonControl ribbon)
        {
            _owner = owner;
            _ribbon = ribbon;
        }

        public void Synchronize(MenuSource menu)
        {
            // The same buttons shown again only take their new captions and states.
            var shown = menu?.Sections.SelectMany(x => GetShownButtons(x.Items)).ToList();
            if (_buttons.Count > 0 && shown != null && shown.SequenceEqual(_buttons))
            {
                for (var i = 0; i < _items.Count; i++)
                    (_items[i].Caption, _items[i].Enabled) = (_buttons[i].Caption, _buttons[i].IsEnabled);
                return;
            }

            var selected = _ribbon.SelectedPage?.Caption;
            foreach (var page in _pages)
                _ribbon.Pages.Remove(page);
            foreach (var item in _items)
                _ribbon.Items.Remove(item);
            _pages.Clear();
            _items.Clear();
            _buttons.Clear();

            var sections = menu?.Sections.Where(x => x.Items.Any(i => i != null && i.IsVisible)).ToList();
            if (sections == null || sections.Count == 0)
                return;

            var newPage = _ribbon.CreatePage();
            newPage.Caption = (_owner as IControlWithCaption)?.Caption;
            var groupPages = new List<IRibbonPage>();
            foreach (var section in sections)
            {
                var group = _ribbon.CreatePageGroup();
                foreach (var item in section.Items.Where(x => x != null && x.IsVisible))
                {
                    if (item is MenuSourceGroup menuGroup)
                    {
                        var groupPage = CreateGroupPage(menuGroup);
                        if (groupPage.Groups.Count > 0)
                            groupPages.Add(groupPage);
                    }
                    else if (item is MenuSourceButton button)
                        AddButton(group, button);
                }
                if (group.ItemLinks.Count > 0)
                    newPage.Groups.Add(group);
            }

            foreach (var page in (newPage.Groups.Count > 0 ? new[] { newPage } : new IRibbonPage[0]).Concat(groupPages))
            {
                _ribbon.Pages.Add(page);
                _pages.Add(_ribbon.Pages[_ribbon.Pages.Count - 1]);
            }
            if (_pages.Count > 0)
                _ribbon.SelectedPage = _pages.FirstOrDefault(x => selected != null && x.Caption == selected) ?? _pages[0];
        }

        /// <summary>
        /// A menu group's page: a group of its own buttons, then a group per group in it, holding
        /// the buttons of that group and of the groups in it.
        /// </summary>
        private IRibbonPage CreateGroupPage(MenuSourceGroup menuGroup)
        {
            var page = _ribbon.CreatePage();
            page.Caption = menuGroup.Caption;
            var own = _ribbon.CreatePageGroup();
            own.Caption = menuGroup.Caption;
            var groups = new List<IRibbonPageGroup> { own };
            foreach (var item in menuGroup.Items.Where(x => x != null && x.IsVisible))
            {
                if (item is MenuSourceButton button)
                    AddButton(own, button);
                else if (item is MenuSourceGroup subGroup)
                {
                    var group = _ribbon.CreatePageGroup();
                    group.Caption = subGroup.Caption;
                    foreach (var shown in GetShownButtons(subGroup.Items))
                        AddButton(group, shown);
                    groups.Add(group);
                }
            }
            foreach (var group in groups.Where(x => x.ItemLinks.Count > 0))
                page.Groups.Add(group);
            return page;
        }

        /// <summary>
        /// The shown buttons of menu items, those in shown groups with them, in their order.
        /// </summary>
        private static IEnumerable<MenuSourceButton> GetShownButtons(IEnumerable<MenuSourceItem> items)
        {
            return items.Where(x => x != null && x.IsVisible)
                .SelectMany(x => x is MenuSourceGroup g ? GetShownButtons(g.Items) : new[] { x as MenuSourceButton }.Where(b => b != null));
        }

        private void AddButton(IRibbonPageGroup group, MenuSourceButton button)
        {
            var item = _ribbon.CreateItem(RibbonItemType.Button);
            item.Caption = button.Caption;
            item.Icon = button.Icon;
            item.Enabled = button.IsEnabled;
            item.Visible = button.IsVisible;
            item.Click += (s, e) => button.OnClick(s);
            _ribbon.Items.Add(item);
            _items.Add(item);
            _buttons.Add(button);
            group.InsertItemLink(group.ItemLinks.Count, item);
        }
    }
}
