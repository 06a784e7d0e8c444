using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using FenraNix.UI.Annotations;

namespace FenraNix.UI.Controls.Menus
{
    /// <summary>
    /// The menu of a window by sections (tools, navigation...), as the view engine gathers it.
    /// </summary>
    public class MenuSource
    {
        public IList<MenuSourceSection> Sections { get; } = new List<MenuSourceSection>();
    }

    public class MenuSourceSection
    {
        public UICommandSection Section { get; }
        public IList<MenuSourceItem> Items { get; }

        public MenuSourceSection(UICommandSection section, IList<MenuSourceItem> items)
        {
            Section = section;
            Items = items ?? new List<MenuSourceItem>();
        }
    }

    /// <summary>
    /// Splits menu items between the buttons a control shows (TopItems) and the rest behind a
    /// "more" button (MoreItems), and keeps the platform buttons in step with their items.
    /// RefreshAction is called when the items change; it calls Refresh and rebuilds the buttons.
    /// </summary>
    public class MenuSourceSynchManager
    {
        private IList<MenuSourceItem> _items = new List<MenuSourceItem>();
        private int _maxPrimaryItemsCount = -1;
        // The click each button was last given, taken off when the button shows another item.
        private readonly ConditionalWeakTable<IButton, EventHandler> _clicks = new ConditionalWeakTable<IButton, EventHandler>();

        public Action RefreshAction { get; set; }
        public List<MenuSourceItem> TopItems { get; private set; } = new List<MenuSourceItem>();
        public List<MenuSourceItem> MoreItems { get; private set; } = new List<MenuSourceItem>();

        /// <summary>
        /// Takes new items; only the first maxPrimaryItemsCount of them (all when negative) may
        /// become top items.
        /// </summary>
        public void Recreate(IList<MenuSourceItem> items, int maxPrimaryItemsCount)
        {
            _items = items ?? new List<MenuSourceItem>();
            _maxPrimaryItemsCount = maxPrimaryItemsCount;
            RefreshAction?.Invoke();
        }
        public void Clear()
        {
            Recreate(null, -1);
        }

        /// <summary>
        /// Works out the top and more items: at most maxTopItems (all when null) visible items
        /// become top items, less the first skipTopItems of them (the buttons a control that lays
        /// them out from the last could not fit). Returns whether the top items changed (always
        /// true when forced, as by default). buttonsOnly keeps groups out of the top items;
        /// moreWhenSingle leaves a single overflow item behind the "more" button rather than
        /// showing it as a button.
        /// </summary>
        public bool Refresh(int? maxTopItems, int? skipTopItems = null, bool force = true, bool buttonsOnly = false, bool moreWhenSingle = false)
        {
            var visible = _items.Where(x => x != null && x.IsVisible).ToList();
            var maxTop = maxTopItems ?? visible.Count;
            if (_maxPrimaryItemsCount >= 0)
                maxTop = Math.Min(maxTop, _maxPrimaryItemsCount);

            var top = new List<MenuSourceItem>();
            var more = new List<MenuSourceItem>();
            for (var i = 0; i < visible.Count; i++)
            {
                var item = visible[i];
                var canBeTop = i < maxTop && (!buttonsOnly || item is MenuSourceButton);
                if (canBeTop && top.Count == i)
                    top.Add(item);
                else
                    more.Add(item);
            }
            if (!moreWhenSingle && more.Count == 1 && top.Count < (maxTopItems ?? int.MaxValue) && (!buttonsOnly || more[0] is MenuSourceButton))
            {
                top.Add(more[0]);
                more.Clear();
            }

            var skip = Math.Min(skipTopItems ?? 0, top.Count);
            if (skip > 0)
            {
                more.InsertRange(0, top.Take(skip));
                top.RemoveRange(0, skip);
            }

            var changed = force || !top.SequenceEqual(TopItems);
            if (changed)
                TopItems = top;
            MoreItems = more;
            return changed;
        }

        /// <summary>
        /// Gives a platform button the caption, icon, state and click of its item.
        /// </summary>
        public void SynchButton(MenuSourceItem item, object button)
        {
            if (button is IControlWithCaption c)
                c.Caption = item.Caption;
            if (button is IControlWithIcon i)
                i.Icon = item.Icon;
            if (button is IControl control && control.VisualController != null)
            {
                control.VisualController.IsVisible = item.IsVisible;
                control.VisualController.IsEnabled = !(item is MenuSourceButton b) || b.IsEnabled;
            }
            if (button is IButton clickable)
            {
                if (_clicks.TryGetValue(clickable, out var old))
                {
                    clickable.Click -= old;
                    _clicks.Remove(clickable);
                }
                EventHandler click = null;
                if (item is MenuSourceButton mb)
                    click = (s, e) => mb.OnClick(s);
                else if (item is MenuSourceGroup g)
                    click = (s, e) => UIAppContext.Current.ShowContextMenuAsync(s, g.Items);
                if (click != null)
                {
                    clickable.Click += click;
                    _clicks.Add(clickable, click);
                }
            }
        }
    }

    /// <summary>
    /// The menu synchronizer of a control that shows a few of its section's commands as buttons.
    /// </summary>
    public class ContextMenuController : MenuSourceSynchManager, IContextMenuController
    {
    }
}
