/*
 * Menus as command results: UIMenu keeps an ordered list of UIMenuItem, each pairing an optional
 * icon and a caption with a UIAction. The Add overloads together with IEnumerable make
 * collection-initializer syntax work. ToMenuSource turns one item into a menu button whose click
 * hands the item's action to a caller-supplied execute function.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace FenraNix.UI
{
    /// <summary>
    /// A menu shown as a command result; each item's action gives the result carried out when
    /// it is picked.
    /// </summary>
    public class UIMenu : IUICommandResult, IEnumerable<UIMenuItem>
    {
        /// <summary>
        /// Items appear in the order they were added; nothing removes duplicates.
        /// </summary>
        public List<UIMenuItem> Items { get; } = new List<UIMenuItem>();

        public void Add(UIMenuItem item) => Items.Add(item);
        public void AddRange(IEnumerable<UIMenuItem> items) => Items.AddRange(items);
        public void Add(object icon, string caption, Func<IUICommandResult> action) => Items.Add(new UIMenuItem(icon, caption, action));
        public void Add(object icon, string caption, Action action) => Items.Add(new UIMenuItem(icon, caption, action));
        /// <summary>
        /// Adds the item with a null icon.
        /// </summary>
        public void Add(string caption, Action action) => Add(null, caption, action);

        public IEnumerator<UIMenuItem> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class UIMenuItem
    {
        public object Icon { get; }
        public string Caption { get; }
        public UIAction Action { get; }

        public UIMenuItem(object icon, string caption, Func<IUICommandResult> action)
        {
            Icon = icon;
            Caption = caption;
            // Both delegate forms are wrapped in UIAction, so consumers see one type whichever
            // form was given.
            Action = new UIAction(action);
        }
        public UIMenuItem(object icon, string caption, Action action)
        {
            Icon = icon;
            Caption = caption;
            Action = new UIAction(action);
        }
        public UIMenuItem(string caption, Func<IUICommandResult> action) : this(null, caption, action)
        {
        }
        public UIMenuItem(string caption, Action action) : this(null, caption, action)
        {
        }
    }
}

namespace FenraNix.UI
{
    public static class UIMenuItemExtensions
    {
        /// <summary>
        /// The item as a menu button whose click runs the item's action through execute.
        /// </summary>
        public static Controls.Menus.MenuSourceButton ToMenuSource(this UIMenuItem item, Func<UIAction, System.Threading.Tasks.Task> execute)
        {
            // The lambda captures the item; execute runs only when the button is clicked, not when
            // it is built.
            return new Controls.Menus.MenuSourceButton(item.Caption, item.Icon, () => execute(item.Action));
        }
    }
}
