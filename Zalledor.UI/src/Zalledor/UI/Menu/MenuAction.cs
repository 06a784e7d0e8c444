using System.Collections.Generic;
using Zalledor.Data.DB;
using Zalledor.Internal.Enums;

namespace Zalledor.UI.Menu
{
    /// <summary>
    /// An action added to the menu of a list; exported under the list's name.
    /// </summary>
    public abstract class MenuAction
    {
        public abstract void Execute(IMenuContext context);
        /// <summary>
        /// The submenu the action stands in; null for the menu itself.
        /// </summary>
        public virtual MenuActionPath GetPath(IMenuContext context) => null;
    }

    /// <summary>
    /// Where a menu action is run from.
    /// </summary>
    public interface IMenuContext
    {
        IMenuListContext List { get; }
    }

    /// <summary>
    /// The list a menu action is run on: its data type and the records selected in it.
    /// </summary>
    public interface IMenuListContext
    {
        eDataType DataType { get; }
        IList<RecordInfo> SelectedRecords { get; }
    }

    public class MenuActionPath
    {
        public IReadOnlyList<MenuActionPathItem> Items { get; }

        public MenuActionPath(params MenuActionPathItem[] items)
        {
            Items = items;
        }
    }

    public class MenuActionPathItem
    {
        public string Name { get; }
        public string Caption { get; }

        public MenuActionPathItem(string name, string caption)
        {
            Name = name;
            Caption = caption;
        }
    }
}
