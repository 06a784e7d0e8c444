/*
 * Browses a tree of ObjectNode values: a grid lists the children of the selected node, and a
 * breadcrumb bar lists the path from DataSource down to it. Setting DataSource also selects the
 * root. Double-clicking a child that has children of its own, or clicking a crumb, changes
 * SelectedItem. Each change rebuilds both the grid and the crumbs once the handle exists, and
 * OnLoad does the first build.
 */
using System;
using FenraNix.UI.Utils;
using FenraNix.UI.WinForms.Utils;

namespace FenraNix.UI.WinForms.Controls.Views
{
    public partial class BrowserControl : System.Windows.Forms.UserControl
    {
        #region Fields

        private ObjectNode _dataSource;
        private ObjectNode _selectedItem;

        #endregion

        #region Properties

        internal ObjectNode DataSource
        {
            get { return _dataSource; }
            set
            {
                if (_dataSource != value)
                {
                    _dataSource = value;
                    // A new data source resets the selection to its root.
                    _selectedItem = value;

                    // Before the handle exists, the rebuild is left to OnLoad.
                    if (this.IsHandleCreated)
                        RecreateGridView();
                }
            }
        }
        internal ObjectNode SelectedItem
        {
            get { return _selectedItem; }
            private set
            {
                if (_selectedItem != value)
                {
                    _selectedItem = value;

                    if (this.IsHandleCreated)
                        RecreateGridView();
                }
            }
        }

        #endregion
        #region Constructors

        public BrowserControl()
        {
            InitializeComponent();

            G_Grid.View.CellDoubleClick += DGV_CellDoubleClick;
        }

        #endregion
        #region Overrides

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            RecreateGridView();
        }

        #endregion

        #region Operations

        private void RecreateGridView()
        {
            G_Grid.DataSource = SelectedItem.Children;

            // BeginUpdate and EndUpdate sit around the rebuild, with EndUpdate in finally, so the
            // crumbs are redrawn once even if building them throws.
            CB_Navigator.BeginUpdate();
            try
            {
                CB_Navigator.Items.Clear();

                // Walks from the selected node up through Parent until it reaches DataSource. Each
                // crumb is inserted at index 0, so the root comes first. For example, DataSource A
                // and selected C under B give the crumbs A, B, C.
                var source = SelectedItem;
                while (true)
                {
                    // Each crumb's click handler captures its own copy, because source keeps
                    // changing as the loop walks up.
                    var item = source;
                    var crumb = CB_Navigator.CreateItem();
                    crumb.Caption = source.ToString();
                    crumb.Click += (s, e) => OnNavigated(item);
                    CB_Navigator.Items.Insert(0, crumb);

                    if (source == DataSource)
                        break;
                    source = source.Parent;
                }
            }
            finally { CB_Navigator.EndUpdate(); }
        }
        private void DGV_CellDoubleClick(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
            // Only nodes with children are entered, so double-clicking a leaf does nothing.
            if (G_Grid.FocusedItem is ObjectNode objectDataSource && objectDataSource.Children.Count > 0)
                OnNavigated(objectDataSource);
        }
        private void OnNavigated(ObjectNode source)
        {
            SelectedItem = source;
        }

        #endregion
    }
}
