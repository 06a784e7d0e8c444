using System;
using System.Collections.Generic;
using System.Linq;

namespace FenraNix.UI.Controls.Menus
{
    public class MenuSourceItemMetadata
    {
        /// <summary>
        /// Items of different subgroups are set apart by a separator.
        /// </summary>
        public string Subgroup { get; set; }
        /// <summary>
        /// Primary items come first where only some items fit.
        /// </summary>
        public bool IsPrimary { get; set; }
    }

    /// <summary>
    /// A platform-neutral menu entry the platforms turn into their menu items.
    /// </summary>
    public abstract class MenuSourceItem
    {
        public string Caption { get; set; }
        public object Icon { get; set; }
        public UIColor Color { get; set; }
        public bool BeginGroup { get; set; }
        public bool IsVisible { get; set; } = true;
        public MenuSourceItemMetadata Metadata { get; } = new MenuSourceItemMetadata();

        /// <summary>
        /// A visible button, or a visible group with something clickable in it.
        /// </summary>
        public abstract bool GetIsClickable();
    }

    public class MenuSourceButton : MenuSourceItem
    {
        private readonly Action<object> _click;

        public bool IsEnabled { get; set; } = true;
        public string Shortcut { get; set; }

        public MenuSourceButton(string caption, object icon, Action click)
            : this(caption, icon, caller => click())
        {
        }
        public MenuSourceButton(string caption, object icon, Action<object> click)
        {
            Caption = caption;
            Icon = icon;
            _click = click;
        }

        public override bool GetIsClickable() => IsVisible;

        /// <summary>
        /// Runs the button's action; caller is the platform item that was clicked.
        /// </summary>
        public void OnClick(object caller)
        {
            if (IsEnabled)
                _click?.Invoke(caller);
        }
    }

    public class MenuSourceGroup : MenuSourceItem
    {
        public IList<MenuSourceItem> Items { get; }

        public MenuSourceGroup(string caption, IList<MenuSourceItem> items)
        {
            Caption = caption;
            Items = items ?? new List<MenuSourceItem>();
        }

        public override bool GetIsClickable() => IsVisible && Items.Any(x => x.GetIsClickable());
    }

    /// <summary>
    /// The menu a window shows; the view engine fills it from the window's commands.
    /// </summary>
    public class MenuController
    {
        private MenuSource _mergedMenu;

        public IList<MenuSourceItem> Items { get; } = new List<MenuSourceItem>();

        /// <summary>
        /// The window's menu by sections; setting it raises MenuChanged.
        /// </summary>
        public MenuSource MergedMenu
        {
            get => _mergedMenu;
            set
            {
                _mergedMenu = value;
                MenuChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler MenuChanged;
    }
}
