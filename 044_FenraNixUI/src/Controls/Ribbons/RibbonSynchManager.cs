using System.Collections.Generic;
using System.Linq;
using FenraNix.UI.Controls.Menus;

namespace FenraNix.UI.Controls.Ribbons
{
    /// <summary>
    /// Keeps a ribbon in step with the merged menu of its window: one page (captioned as the
    /// owner) with a group per menu section, a button per menu button and a group per menu group.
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
            var shown = menu?.Sections.SelectMany(x => x.Items).Where(x => x != null && x.IsVisible)
                .SelectMany(x => x is MenuSourceGroup g ? g.Items.Where(b => b.IsVisible) : new[] { x }).OfType<MenuSourceButton>().ToList();
            if (_buttons.Count > 0 && shown != null && shown.SequenceEqual(_buttons))
            {
                for (var i = 0; i < _items.Count; i++)
                    (_items[i].Caption, _items[i].Enabled) = (_buttons[i].Caption, _buttons[i].IsEnabled);
                return;
            }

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
            foreach (var section in sections)
            {
                var group = _ribbon.CreatePageGroup();
                foreach (var item in section.Items.Where(x => x != null && x.IsVisible))
                {
                    if (item is MenuSourceGroup menuGroup)
                    {
                        var subGroup = _ribbon.CreatePageGroup();
                        subGroup.Caption = menuGroup.Caption;
                        foreach (var button in menuGroup.Items.OfType<MenuSourceButton>().Where(x => x.IsVisible))
                            AddButton(subGroup, button);
                        if (subGroup.ItemLinks.Count > 0)
                            newPage.Groups.Add(subGroup);
                    }
                    else if (item is MenuSourceButton button)
                        AddButton(group, button);
                }
                if (group.ItemLinks.Count > 0)
                    newPage.Groups.Add(group);
            }

            _ribbon.Pages.Add(newPage);
            _pages.Add(_ribbon.Pages[_ribbon.Pages.Count - 1]);
            _ribbon.SelectedPage = _pages[0];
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
