using System;
using FenraNix.UI.Components;

namespace FenraNix.UI.Controls
{
    /// <summary>
    /// How far a control is shown; a lower value hides more (a control is as visible as its
    /// least visible parent).
    /// </summary>
    public enum ControlVisibilityState
    {
        Hidden,
        Collapsed,
        Inactive,
        Normal,
        Visible = Normal,
        Invisible = Hidden,
        Unselected = Collapsed,
        Loaded = Inactive,
        Active = Normal
    }

    /// <summary>
    /// Where a control lies in its parent: docked to a side, filling it, or aligned on each axis.
    /// </summary>
    public struct ControlLayoutAlignment
    {
        public static readonly ControlLayoutAlignment DockTop = new ControlLayoutAlignment { HorizontalExpands = true, VerticalAlignment = UILayoutAlignment.Start };
        public static readonly ControlLayoutAlignment DockBottom = new ControlLayoutAlignment { HorizontalExpands = true, VerticalAlignment = UILayoutAlignment.End };
        public static readonly ControlLayoutAlignment DockLeft = new ControlLayoutAlignment { VerticalExpands = true, HorizontalAlignment = UILayoutAlignment.Start };
        public static readonly ControlLayoutAlignment DockRight = new ControlLayoutAlignment { VerticalExpands = true, HorizontalAlignment = UILayoutAlignment.End };
        public static readonly ControlLayoutAlignment Fill = new ControlLayoutAlignment { HorizontalExpands = true, VerticalExpands = true };

        public UILayoutAlignment HorizontalAlignment { get; set; }
        public UILayoutAlignment VerticalAlignment { get; set; }
        public bool HorizontalExpands { get; set; }
        public bool VerticalExpands { get; set; }
    }

    /// <summary>
    /// An event about one item of a control (a list row, a scheduler task).
    /// </summary>
    public class UIItemEventArgs : Views.UIEventArgs
    {
        public object Item { get; }

        public UIItemEventArgs(object item)
        {
            Item = item;
        }
    }
}

namespace FenraNix.UI.Controls.Views
{
    /// <summary>
    /// An event a view control raises to its section controller.
    /// </summary>
    public class UIEventArgs : EventArgs
    {
        public object SectionController { get; internal set; }
        /// <summary>
        /// Set by a handler that refuses what the event reports (a scheduler item moved, for example).
        /// </summary>
        public bool Cancel { get; set; }

        public UIEventArgs(object sectionController)
        {
            SectionController = sectionController;
        }
        protected UIEventArgs()
        {
        }
    }

    /// <summary>
    /// The addresses a web view serves itself instead of loading them.
    /// </summary>
    public class WebComponentResourceFilter
    {
        public System.Collections.Generic.IList<string> Uris { get; } = new System.Collections.Generic.List<string>();
        /// <summary>
        /// Answers a request; null lets the view load the resource itself.
        /// </summary>
        public Func<WebComponentResourceRequest, WebComponentResourceResponse> ResourceProvider { get; set; }
    }
}

namespace FenraNix.UI.Controls.Editors
{
    using System.Threading.Tasks;

    /// <summary>
    /// The smallest part of a time span edited; finer precisions compare lower.
    /// </summary>
    public enum UITimeSpanPrecision
    {
        Millisecond,
        Second,
        Minute,
        Hour
    }

    /// <summary>
    /// Finds the item a lookup editor shows for a value, and gives the model a user searches in.
    /// </summary>
    public interface IItemLookup
    {
        Task<object> LookupAsync(object value);
        object GetSearchModel();
        object GetSearchModelResult(object searchModel);
    }
}

namespace FenraNix.UI.Controls.Lists
{
    using System.Collections.Generic;
    using FenraNix.UI.ComponentModel;
    using FenraNix.UI.Controls.Menus;
    using FenraNix.UI.Drawing;

    public enum GridControlSelectMode
    {
        None,
        SingleRow,
        MultiRow,
        SingleCell,
        MultiCell,
        MultipleRow = MultiRow,
        MultipleCell = MultiCell,
        MultipleCheckBox,
        /// <summary>Cells are selected by focusing them; no selection column is shown.</summary>
        CellSelect,
        /// <summary>Rows are selected by focusing them; no selection column is shown.</summary>
        RowSelect
    }

    public class GridColumnSortEventArgs : EventArgs
    {
        public object Column { get; }
        public bool Handled { get; set; }

        public GridColumnSortEventArgs(object column)
        {
            Column = column;
        }
    }

    /// <summary>
    /// Gives the link a value of a list column opens, or null.
    /// </summary>
    public interface ILinkProvider
    {
        object GetLink(object value);
    }

    /// <summary>
    /// A column of a list control.
    /// </summary>
    public interface IListColumn
    {
        IPropertyDescriptor Descriptor { get; set; }
        string Name { get; set; }
        string Caption { get; set; }
        string FieldName { get; set; }
        Func<object, bool> CanWrite { get; set; }
        Type ColumnType { get; set; }
        bool Editable { get; set; }
        bool Visible { get; set; }
        int VisibleIndex { get; set; }
        bool Fixed { get; set; }
        int GroupIndex { get; set; }
        bool AutoSize { get; set; }
        int Width { get; set; }
        int MinimumWidth { get; set; }
        UIAlignment HorizontalAlignment { get; set; }
        UIAlignment VerticalAlignment { get; set; }
        string DisplayFormat { get; set; }
        IList<Attribute> Attributes { get; set; }
        bool IsIconOnly { get; set; }
        IImageProvider CustomImageProvider { get; set; }
        ILinkProvider CustomLinkProvider { get; set; }
        bool UseInSearch { get; set; }
    }

    /// <summary>
    /// The menu a list shows for its items.
    /// </summary>
    public class ContextMenuSource
    {
        public IList<MenuSourceItem> Items { get; set; }
    }
}

namespace FenraNix.UI.Controls.Views
{
    /// <summary>
    /// A named value an object browser shows as one root row.
    /// </summary>
    public class ObjectBrowserItem
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }
}
