/*
 * Form view model that browses a tree of VirtualFileExplorerNode objects and picks nodes from it.
 * Setting Root drops the cached rows and raises a change for Items, which lazily rebuilds a list:
 * a ".." row for the parent, then the children sorted by type and name. Enter and Select both run
 * SelectCore. It either moves Root into a chosen directory or parent row and throws
 * OperationCanceledException, or stores the chosen nodes in SelectedNodes. CanSelect gates the
 * Enter command.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.IO;

namespace FenraNix.IO.UI.ViewModels
{
    [UIWindow(UIWindowType.Form)]
    internal class SelectLinkViewModel : INotifyPropertyChanged
    {
        private VirtualFileExplorerNode _root;

        private IList<Item> _items;
        private IList<object> _itemsSelectedRows;
        private Item _itemsFocusedRow;

        #region Properties

        [Browsable(false)]
        public SelectLinkOperation Operation { get; set; }
        [Browsable(false)]
        public bool SelectFileMode { get; set; }
        [Browsable(false)]
        public bool SelectManyMode { get; set; }

        [Browsable(false)]
        public VirtualFileExplorerNode Root
        {
            get => _root;
            set
            {
                if (_root != value)
                {
                    _root = value;
                    // Clearing all three caches makes the next Items read rebuild for the new
                    // root, and the focused and selected rows fall back to its first row.
                    _items = null;
                    _itemsFocusedRow = null;
                    _itemsSelectedRows = null;
                    OnPropertyChanged(nameof(Items));
                }
            }
        }
        [Browsable(false)]
        public VirtualFileExplorerNode[] SelectedNodes { get; private set; }

        #endregion

        [UIList(ReadOnly = true, Editable = false, ShowMenu = false, SelectMode = UIListSelectMode.Single,
            FocusedRowProperty = nameof(ItemsFocusedRow), SelectedRowsProperty = nameof(ItemsSelectedRowsReal), EnterCommand = nameof(Enter))]
        public virtual IList<Item> Items
        {
            get
            {
                if (Root == null)
                    return null;

                if (_items == null)
                {
                    _items = new List<Item>();

                    if (Root.Parent != null)
                        _items.Add(new Item(Root.Parent, "..", true));

                    // Non-directory children are dropped unless SelectFileMode is on, so directory
                    // mode lists only folders and the ".." row.
                    foreach (var item in Root.Nodes.OrderBy(x => x.Type).ThenBy(x => x.VirtualName))
                    {
                        if (item.Type == FileSystemLinkType.Directory || SelectFileMode)
                            _items.Add(new Item(item));
                    }
                }

                return _items;
            }
        }

        [Browsable(false)]
        public Item ItemsFocusedRow
        {
            // Defaults to the first row on first read; Root must be set by then, since Items is
            // null without it.
            get => _itemsFocusedRow ?? (_itemsFocusedRow = Items.FirstOrDefault());
            set => _itemsFocusedRow = value;
        }
        [Browsable(false)]
        public IList<object> ItemsSelectedRowsReal
        {
            // Defaults to a one-element array holding the first row; with no rows that element is
            // null.
            get => _itemsSelectedRows ?? (_itemsSelectedRows = new object[] { Items.FirstOrDefault() });
            set => _itemsSelectedRows = value;
        }
        [Browsable(false)]
        public IEnumerable<Item> ItemsSelectedRows => ItemsSelectedRowsReal?.Cast<Item>();

        #region Methods

        [Browsable(false)]
        [UICommand(UICommandBehavior.Single, UIKey.None, 95, StatusMethod = nameof(CanSelect))]
        public void Enter()
        {
            SelectCore(true);
        }

        public void Select()
        {
            SelectCore(false);
        }

        public string GetSelectText()
        {
            return Operation.ToString();
        }

        #endregion

        #region Methods Core

        private void SelectCore(bool enter)
        {
            // A row means navigate rather than pick when it is "..", or a directory in file mode,
            // or in directory mode the focused row on Enter. Example: in directory mode, Enter on
            // a focused "docs" folder opens it, while Select with the same row records it.
            var item = ItemsSelectedRows.FirstOrDefault(x => x.IsPrevious || (SelectFileMode && x.Node.Type == FileSystemLinkType.Directory) || (!SelectFileMode && enter && x == ItemsFocusedRow));
            if (item != null)
            {
                Root = item.Node;
                // Root has already moved, so the list rebuilds; SelectedNodes is left unchanged
                // and the caller sees the cancellation.
                throw new OperationCanceledException();
            }

            // Reaching here in file mode means no selected row was ".." or a directory.
            SelectedNodes = ItemsSelectedRows.Select(x => x.Node).ToArray();
        }

        #endregion

        #region Status Methods

        public bool CanSelect()
        {
            // Nothing selected or nothing focused disables the command.
            if (ItemsSelectedRows == null || !ItemsSelectedRows.Any() || ItemsFocusedRow == null)
                return false;

            // Directory mode needs at least one selected directory.
            return SelectFileMode || ItemsSelectedRows.Any(x => x.Node.Type == FileSystemLinkType.Directory);
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #endregion

        public override string ToString()
        {
            // The title follows the mode, not Operation.
            return SelectFileMode ? "Select File" : "Select Directory";
        }

        /// <summary>
        /// One list row wrapping a node; the column attributes place Name first and Type second.
        /// </summary>
        public class Item
        {
            public VirtualFileExplorerNode Node { get; }
            public bool IsPrevious { get; }

            [UIListColumn(0)]
            public string Name { get; }

            [UIListColumn(1, SizeMode = UIListColumnSizeMode.Percentage, Size = 60)]
            public string Type => Node.Type != FileSystemLinkType.Directory ? "" : "Folder";

            public Item(VirtualFileExplorerNode node)
            {
                Node = node;
                Name = node.VirtualName;
            }
            /// <summary>
            /// Used for the ".." row, whose shown name differs from the node's own name.
            /// </summary>
            public Item(VirtualFileExplorerNode node, string name, bool isPrevious)
            {
                Name = name;
                Node = node;
                IsPrevious = isPrevious;
            }
        }
    }
}
