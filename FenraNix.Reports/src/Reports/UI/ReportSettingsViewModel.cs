/*
 * Builds a tabbed settings dialog over one ListReportContext. The nested view classes each hold
 * the owning view model and expose one slice of its context to attribute-driven UI: the filter,
 * the ordering list, the view settings or the column list. Adding a column or an order entry goes
 * through AddProperty, which opens a ColumnBrowserView over the context's directory. In that
 * browser, picking a column runs the caller's callback, and picking a directory re-roots the
 * browser at that directory. The browser marks columns already in the context with a check icon,
 * and its breadcrumb entries navigate back through ILinkResolver.Resolve.
 */
using FenraNix.UI.Annotations;
using FenraNix.UI.Components;
using System;
using System.Collections.Generic;
using System.Linq;
using FenraNix.Reports.Data;
using FenraNix.Reports.Resources;
using FenraNix.Reports.Settings;
using FenraNix.UI;
using FenraNix.Collections.ObjectModel;
using FenraNix.Utils;

namespace FenraNix.Reports.UI
{
    [UIWindow(UIWindowType.Dialog)]
    public class ReportSettingsViewModel
    {
        /// <summary>
        /// The nested views read and write through this reference and hold none of its data
        /// themselves, so their edits land directly on the context.
        /// </summary>
        public ListReportContext GridContext { get; }

        [UITabs]
        public List<object> Tabs { get; }

        public ReportSettingsViewModel(ListReportContext gridContext)
        {
            GridContext = gridContext ?? throw new ArgumentNullException(nameof(gridContext));
            // The tab order is Filters, Order, Settings, and each tab object's ToString returns
            // its name.
            Tabs = new List<object>
            {
                new FiltersView(this),
                new OrderView(this),
                new SettingsView(this)
            };
        }

        public void Ok()
        {
        }

        private void AddProperty(Action<ReportViewColumnLocation> action)
        {
            // This projects each column setting in SectionData to its ColumnLocation, and the
            // browser checks this list to mark columns that are already present.
            var existing = GridContext.SectionData.ToSelectorProxyList(x => x.ColumnLocation);
            // The window is not awaited, so this returns at once; the callback runs on every
            // selection made while the browser is open, which lets several columns be added in one
            // session.
            UIManager.ShowWindowAsync(new ColumnBrowserView(GridContext.Directory, existing, action));
        }

        public override string ToString() => "Settings";

        private class ColumnsView
        {
            private ReportSettingsViewModel Owner { get; }

            [UIList(ViewType = UIListViewType.Resizable, Editable = false, ShowMenu = true, AddCommand = nameof(AddColumn))]
            public IList<ListReportContextColumnSettings> Columns => Owner.GridContext.SectionData;

            public ColumnsView(ReportSettingsViewModel owner)
            {
                Owner = owner ?? throw new ArgumentNullException(nameof(owner));
            }

            [UICommand(order: 60)]
            public void AddColumn()
            {
                Owner.AddProperty(x =>
                {
                    // A duplicate is detected by full path: if any existing setting's
                    // ColumnFullPath equals x.FullPath, nothing is added, so picking the same
                    // column twice yields one entry.
                    if (Owner.GridContext.SectionData.All(y => y.ColumnFullPath != x.FullPath))
                        Owner.GridContext.SectionData.Add(new ListReportContextColumnSettings(x));
                });
            }

            public override string ToString() => "Columns";
        }

        private class FiltersView
        {
            private ReportSettingsViewModel Owner { get; }

            [UILabel(false)]
            [UILayout(0, 0, RowSizeMode = SizeMode.Auto)]
            [UIEditor(typeof(WinForms.FilterDesignerControl), "Filter")]
            public ListReportContextFilter Filters
            {
                get => Owner.GridContext.SectionFilter;
                set => Owner.GridContext.SectionFilter = value;
            }

            /// <summary>
            /// This is evaluated on each read, so it follows SectionFilterEnabled as that changes.
            /// </summary>
            public bool FiltersCanWrite => Owner.GridContext.SectionFilterEnabled;

            public FiltersView(ReportSettingsViewModel owner)
            {
                Owner = owner ?? throw new ArgumentNullException(nameof(owner));
            }

            public override string ToString() => "Filters";
        }

        private class OrderView
        {
            private ReportSettingsViewModel Owner { get; }

            [UIList(ViewType = UIListViewType.Resizable, Editable = false, ShowMenu = true, AddCommand = nameof(AddColumn))]
            public IList<ListReportContextColumnOrder> Order => Owner.GridContext.SectionOrderBy;

            public bool OrderCanWrite => Owner.GridContext.SectionOrderByEnabled;

            public OrderView(ReportSettingsViewModel owner)
            {
                Owner = owner ?? throw new ArgumentNullException(nameof(owner));
            }

            [UICommand(order: 108)]
            public void AddColumn()
            {
                // There is no duplicate check here, so choosing the same column twice appends two
                // order entries for it.
                Owner.AddProperty(x => { Owner.GridContext.SectionOrderBy.Add(new ListReportContextColumnOrder(x)); });
            }

            public override string ToString() => "Order";
        }

        private class SettingsView
        {
            private ReportSettingsViewModel Owner { get; }

            [UILabel(false)]
            public ListReportContextViewSettings Settings => Owner.GridContext.ViewSettings;

            public SettingsView(ReportSettingsViewModel owner)
            {
                Owner = owner ?? throw new ArgumentNullException(nameof(owner));
            }

            public override string ToString() => "Settings";
        }

        [UIWindow(UIWindowType.Dialog)]
        private class ColumnBrowserView : ILinkResolver
        {
            /// <summary>
            /// This is internal so that ColumnBrowserItemView rows can test membership for their
            /// check icon.
            /// </summary>
            internal IList<ReportViewColumnLocation> Existing { get; }
            private Action<ReportViewColumnLocation> PropertySelected { get; }

            [UICrumbBar("Caption")]
            [UILayout(138)]
            public IList<ColumnBrowserLocationView> Location { get; private set; }

            [UIList(ReadOnly = true, Editable = false, ShowColumns = false, ShowFind = true, FocusedItemProperty = nameof(Selected), EnterCommand = nameof(Add))]
            [UILayout(142)]
            public ObservableListCollection<ColumnBrowserItemView> Columns { get; private set; }

            /// <summary>
            /// The list writes its focused row here through FocusedItemProperty, and both Add and
            /// CanAdd read it.
            /// </summary>
            public ColumnBrowserItemView Selected { get; set; }

            public ColumnBrowserView(ReportViewExplorer directory, IList<ReportViewColumnLocation> existing, Action<ReportViewColumnLocation> selectedAction)
            {
                Existing = existing;
                PropertySelected = selectedAction;
                SetDirectory(directory);
            }

            [UICommand(UICommandSection.Footer, UIKey.Enter, 156)]
            public void Add()
            {
                // A row has either a Column or a Directory: a column row runs the callback and
                // keeps the dialog open, while a directory row navigates into that directory.
                if (Selected.Column != null)
                {
                    PropertySelected(Selected.Column);
                    // Resetting the collection makes rows re-read their Selected icon, so a column
                    // just added can show its check mark.
                    Columns.CallReset();
                    UIManager.ShowMessageAsync(this, UIMessageType.Success, Names.PropertyAdded, null);
                }
                else SetDirectory(Selected.Directory);
            }

            public bool CanAdd => Selected != null;

            public void Ok()
            {
            }

            /// <summary>
            /// The list contents and the breadcrumb path are both rebuilt from the same directory,
            /// so they always describe the same location.
            /// </summary>
            private void SetDirectory(ReportViewExplorer directory)
            {
                Columns = LoadNode(directory);
                Location = LoadPath(directory);
            }

            private ObservableListCollection<ColumnBrowserItemView> LoadNode(ReportViewExplorer directory)
            {
                // Child directories are sorted by the same display name that their rows show.
                var directories = directory.GetChildsForTree().OrderBy(ReportDisplayHelper.GetDirectoryDisplayName).Select(x => new ColumnBrowserItemView(this, x));
                // Only browsable columns are listed; OrderBy on a bool puts false first, so the
                // current view's key column leads and the rest follow by DisplayName, e.g. key Id
                // with Name and Amount gives Id, Amount, Name.
                var columns = directory.GetColumns()
                                       .Where(i => i.Property.Metadata.IsBrowsable)
                                       .OrderBy(i => directory.CurrentView.Definition.Key != i.Property)
                                       .ThenBy(i => i.Property.DisplayName)
                                       .Select(x => new ColumnBrowserItemView(this, x));

                var collection = new ObservableListCollection<ColumnBrowserItemView>();
                // Directories are added before columns, so navigation rows always sit at the top
                // of the list.
                collection.AddRange(directories);
                collection.AddRange(columns);

                return collection;
            }

            private IList<ColumnBrowserLocationView> LoadPath(ReportViewExplorer directory)
            {
                var result = new List<ColumnBrowserLocationView>();

                foreach (var x in directory.Path)
                    result.Add(new ColumnBrowserLocationView(x));

                return result;
            }

            public UIAction Resolve(object link)
            {
                // Clicking a breadcrumb entry yields an action that re-roots the browser at that
                // entry's directory; any other link resolves to null.
                if (link is ColumnBrowserLocationView location)
                    return new Action(() => SetDirectory(location.Directory));

                return null;
            }

            public override string ToString() => "Column Chooser";
        }

        private class ColumnBrowserLocationView
        {
            public ReportViewExplorer Directory { get; }
            /// <summary>
            /// The crumb bar reads this property by the name given in UICrumbBar.
            /// </summary>
            public string Caption { get; }

            public ColumnBrowserLocationView(ReportViewExplorer directory)
            {
                Directory = directory;
                Caption = ReportDisplayHelper.GetDirectoryDisplayName(Directory);
            }
        }

        private class ColumnBrowserItemView
        {
            /// <summary>
            /// The constructor used decides which of Directory and Column is set; the other stays
            /// null.
            /// </summary>
            public ColumnBrowserView Owner { get; }
            public ReportViewExplorer Directory { get; }
            public ReportViewColumnLocation Column { get; }

            [UIListColumn(order: 234, ColumnType = UIListColumnType.Icon)]
            public object Selected
            {
                get
                {
                    // Only column rows whose location is already in Existing get the check icon;
                    // directory rows never do.
                    if (Column != null && Owner.Existing.Contains(Column))
                        return Icons.check_16x16;

                    return null;
                }
            }

            [UIListColumn(order: 236, ColumnType = UIListColumnType.Icon)]
            public object Icon { get; }

            [UIListColumn(order: 238)]
            public string DisplayName { get; }

            public ColumnBrowserItemView(ColumnBrowserView owner, ReportViewExplorer directory)
            {
                Owner = owner ?? throw new ArgumentNullException(nameof(owner));
                Directory = directory ?? throw new ArgumentNullException(nameof(directory));

                // Directory rows always use the foreign-key icon and the directory's display name.
                Icon = Icons.foreignkey_16x16;
                DisplayName = ReportDisplayHelper.GetDirectoryDisplayName(Directory);
            }

            public ColumnBrowserItemView(ColumnBrowserView owner, ReportViewColumnLocation column)
            {
                Owner = owner ?? throw new ArgumentNullException(nameof(owner));
                Column = column ?? throw new ArgumentNullException(nameof(column));

                Icon = GetPropertyIcon(column);
                DisplayName = Column.Property.DisplayName;
            }

            /// <summary>
            /// The checks run in order and the first match wins: list primary key, then key or
            /// foreign key of the directory's current view, then type-based icons, and otherwise
            /// null for no icon.
            /// </summary>
            private static object GetPropertyIcon(ReportViewColumnLocation property)
            {
                if (property.List.Definition.Key == property.Property)
                    return Icons.primarykey_16x16;

                var type = property.Property.Type;
                // Type.GetTypeCode returns Object for nullable value types such as int?, so those
                // reach none of the TypeCode checks below.
                var code = Type.GetTypeCode(type);

                if (property.Directory.CurrentView.Definition.Key == property.Property
                    || property.Directory.CurrentView.Definition.ForeignKeys.Any(x => x.Property == property.Property))
                    return Icons.typ_foreignkey_16x16;

                // The TypeCode range SByte through Decimal covers every integer type plus Single,
                // Double and Decimal but excludes Char; e.g. int gives Int32, which falls inside
                // the range and gets the number icon.
                if (code >= TypeCode.SByte && code <= TypeCode.Decimal)
                    return Icons.type_number_16x16;

                if (code == TypeCode.Boolean)
                    return Icons.type_string_16x16;

                if (code == TypeCode.String)
                    return Icons.type_string_16x16;

                if (type == typeof(DateTime) || type == typeof(TimeSpan))
                    return Icons.type_string_16x16;

                // This matches on the type's simple name only, so a type named Icon from any
                // namespace qualifies.
                if (type.Name == "Icon")
                    return Icons.typ_icon_16x16;

                return null;
            }
        }
    }
}
