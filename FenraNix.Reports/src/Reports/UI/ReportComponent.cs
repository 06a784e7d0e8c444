/*
 * Wraps a list report context as a bindable component. The view reads List, ListFilters, the
 * focused and selected items and the layout state through attributes and the IStateContainer
 * indexer, and the component raises PropertyChanged to make the view read them again. Assigning a
 * context, or a change to the context's model, drops the cached ReportSource and filters view
 * model, and both are rebuilt lazily on the next read. Records focused or selected before a data
 * source exists are held in pending fields and applied in OnDataSourceChanged. A counter defers
 * model-change handling while filters or settings are edited.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using FenraNix.Reports.Data;
using FenraNix.Reports.Settings;
using FenraNix.Reports.UI.Designer.ViewModels;
using FenraNix.Reports.UI.WinForms;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components;
using FenraNix.UI.Components.States;
using FenraNix.UI.ComponentModel;
using FenraNix.Utils;

namespace FenraNix.Reports.UI
{
    /// <summary>
    /// The view reads and writes layout state through the StateContainer property, which returns
    /// this object and its indexer; view creation and destruction call the two handlers named here.
    /// </summary>
    [UIState("StateContainer", true)]
    [UIViewEvents(OnViewDestroyed = nameof(OnViewDestroyed), OnViewCreated = nameof(OnViewCreated))]
    public class ReportComponent : IStateContainer, ICustomTypeDescriptorProvider, INotifyPropertyChanged
    {
        // ReSharper disable once InconsistentNaming
        private const string ListKey = "List";

        #region Parameters

        private ListReportContext _context;
        private bool _isFilersVisible = true;
        [Browsable(false)]
        public ListReportContext Context
        {
            get => _context;
            set
            {
                // The steps run in order: unsubscribe from the old context, drop every cached
                // object built from it, subscribe to the new one, then compare filter presence for
                // the layout.
                if (!ReferenceEquals(_context, value))
                {
                    if (_context != null)
                        _context.ModelChanged -= OnContextModelChanged;

                    _context = value;

                    // Cleared so the indexer builds a new splitter model from the new context's
                    // ViewSettings instead of returning the old context's.
                    _filtersSplitterLayout = null;
                    ResetData();
                    ResetFilters();
                    // The components window was built for the old context, so it is disposed
                    // rather than pointed at the new data.
                    DisposeComponents();

                    if (_context != null)
                        _context.ModelChanged += OnContextModelChanged;

                    RecreateLayoutIfNeeded();
                    // The view shows the context's layout (its list's columns) as it does once built.
                    PropertyChanged?.Invoke(this, new(nameof(StateContainer)));
                }
            }
        }

        /// <summary>
        /// Reading this builds the ReportSource through List when a context exists; the data source
        /// itself stays null until that source has loaded.
        /// </summary>
        protected ListReportDataSource DataSource => List?.DataSource;

        [Browsable(false)]
        public bool IsLoaded => DataSource != null;

        /// <summary>
        /// Gives 0 both without a context and before the data source has loaded.
        /// </summary>
        public int RecordCount => DataSource?.RowCount ?? 0;

        [Browsable(false)]
        public bool IsFilersVisible
        {
            get => _isFilersVisible;
            set
            {
                if (_isFilersVisible != value)
                {
                    _isFilersVisible = value;
                    RecreateLayoutIfNeeded();
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool LoadAllAtOnce
        {
            get => List.LoadAllAtOnce;
            set => List.LoadAllAtOnce = value;
        }

        [Browsable(false)]
        public bool UseKeyAsRecordValue { get; set; } = true;
        public object FocusedRecord
        {
            get
            {
                // A value set before loading reads back unchanged until OnDataSourceChanged maps
                // it to a row.
                if (_pendingFocusedRecord != null)
                    return _pendingFocusedRecord;

                if (!(ListFocusedItem is IListReportDataSourceRecord row))
                    return null;

                return UseKeyAsRecordValue ? row.Key : row;
            }
            set
            {
                // Compared against the getter's result, so setting the key already focused is a
                // no-op and raises no event.
                if (Equals(FocusedRecord, value))
                    return;

                var ds = DataSource;
                // With no data source there are no rows to look up, so the value is kept for
                // OnDataSourceChanged.
                if (ds == null)
                {
                    _pendingFocusedRecord = value;
                    return;
                }

                var row = ds.GetRowByKey(value);
                // A key with no matching row leaves the focus unchanged. Assigning through
                // ListFocusedItem raises FocusedRecordChanged.
                if (row != null)
                    ListFocusedItem = row;
            }
        }
        public IList SelectedRecords
        {
            get
            {
                if (_pendingSelectedRecords != null)
                    return _pendingSelectedRecords;

                if (DataSource == null)
                    return Array.Empty<object>();

                var items = ListSelectedItems;
                // Null here means the view has not yet assigned a selection.
                if (items == null)
                    return null;

                if (!UseKeyAsRecordValue)
                    return items;

                if (items.Count == 0)
                    return Array.Empty<object>();

                var idList = new List<object>(items.Count);

                // Keys are collected in selection order and null keys are skipped; for example,
                // rows with keys 5, null and 7 give [5, 7].
                for (var i = 0; i < items.Count; i++)
                {
                    var id = ((IListReportDataSourceRecord)items[i]).Key;
                    if (id != null)
                        idList.Add(id);
                }

                return idList;
            }
            set
            {
                // Clearing applies at once, whether or not a data source exists.
                if (value == null || value.Count == 0)
                {
                    ListSelectedItems = Array.Empty<object>();
                    return;
                }

                var ds = DataSource;
                if (ds == null)
                {
                    _pendingSelectedRecords = value;
                    return;
                }

                // The keys are turned into the data source's row objects, which is what the view
                // binds to.
                value = ds.GetRowsByKeys(value);
                ListSelectedItems = value;
            }
        }

        #region List

        /// <summary>
        /// The UIList attribute names the properties and commands the view binds to.
        /// GetTypeDescriptor hands a copy to ModifyListAttribute, which can remove the filters
        /// panel and the menu.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [UILayoutState(LayoutStateKey = ListKey)]
        [UIControlInstance("ListControl")]
        [UIControlCommandBinding("GotFocus", "OnListGotFocus")]
        [UIList(
            ReadOnly = true,
            Editable = false,
            SelectMode = UIListSelectMode.MultiSelect | UIListSelectMode.SelectCheck,
            FocusedItemProperty =  nameof(ListFocusedItem),
            SelectedItemsProperty = nameof(ListSelectedItems),
            FiltersViewProperty = nameof(ListFilters),
            EnterCommand  = nameof(OnRecordEnter),
            AddCommand = nameof(OnAdd),
            DeleteCommand = nameof(OnDelete))]
        public ReportSource List
        {
            get
            {
                if (Context == null)
                    return null;

                // Created once per context and kept until ResetData clears it. Subscribing to
                // DataSourceChanged is how a finished load reaches OnDataSourceChanged.
                if (_list == null)
                {
                    _list = new ReportSource(Context)
                    {
                        Owner = this
                    };
                    _list.DataSourceChanged += OnDataSourceChanged;
                }

                return _list;
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public object ListControl { get; set; }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public object ListFilters
        {
            get
            {
                if (Context == null)
                    return null;

                // Built once per context and kept until ResetFilters clears it.
                return _listFilters ?? (_listFilters = new ReportControlFiltersViewModel(Context)
                {
                    ArgumentSetter = (a, v) =>
                    {
                        // Suspending keeps the ModelChanged raised by the argument change from
                        // running a full reset of the list and filters.
                        SuspendContextChanged();
                        try
                        {
                            a.Value = v;
                        }
                        finally
                        {
                            // Passing true drops any reset deferred during the edit. The data is
                            // then reloaded at once under AutoRefresh; otherwise _needReload
                            // defers the reload until the list next gets focus.
                            ResumeContextChanged(true);

                            if (Context?.ViewSettings?.AutoRefresh == true)
                                ResetData();
                            else
                                _needReload = true;
                        }
                    }
                });
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public object ListFocusedItem
        {
            get => _listFocusedItem;
            set
            {
                // The != on object compares references, so only a different row instance raises
                // the event.
                if (_listFocusedItem != value)
                {
                    _listFocusedItem = value;
                    OnFocusedItemChanged();
                }
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IList ListSelectedItems
        {
            get => _listSelectedItems;
            set
            {
                // Compared by reference, so assigning a new list with the same rows still raises
                // SelectedRecordsChanged.
                if (!ReferenceEquals(_listSelectedItems, value))
                {
                    _listSelectedItems = value;
                    OnSelectedItemsChanged();
                }
            }
        }

        #endregion

        #endregion
        #region Events

        private FenraNix.Reports.UI.Designer.ViewModels.ComponentTemplateListViewModel _components;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static event EventHandler Initializing;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public event EventHandler FocusedRecordChanged;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public event EventHandler SelectedRecordsChanged;

        #endregion
        #region Constructors

        /// <summary>
        /// Leaves Context null, so List and ListFilters return null until a context is assigned.
        /// </summary>
        public ReportComponent()
        {
        }
        public ReportComponent(ListReportContext context)
        {
            Context = context ?? throw new ArgumentNullException(nameof(context));
        }

        #endregion
        #region ListManager

        public void Refresh()
        {
            ResetData();
        }
        public void ForceLoad()
        {
            ForceLoad(true);
        }
        /// <summary>
        /// Gets the data source first; the public overload always passes true, so every row is then
        /// loaded.
        /// </summary>
        private void ForceLoad(bool all)
        {
            var ds = GetDataSource();
            if (all)
                ds.LoadAll();
        }
        public ListReportDataSource GetDataSource()
        {
            return List.GetDataSource();
        }
        public Task<ListReportDataSource> GetDataSourceAsync()
        {
            return List.GetDataSourceAsync();
        }
        /// <summary>
        /// Clears _needReload because the next list is built from the current arguments.
        /// </summary>
        private void ResetData()
        {
            _list = null;
            _needReload = false;
            // The view reads the list anew.
            PropertyChanged?.Invoke(this, new(nameof(List)));
        }
        private void ResetFilters()
        {
            _listFilters = null;
            // The view's panel shows the filters anew.
            PropertyChanged?.Invoke(this, new(nameof(ListFilters)));
        }
        
        private void SetRowHeight()
        {
            if (ListControl == null)
                return;

            // The configured height is used only when CustomRowHeight is on and RowHeight is
            // positive; otherwise -1 is passed, for example when CustomRowHeight is true but
            // RowHeight is 0.
            var height = Context?.ViewSettings is { CustomRowHeight: true, RowHeight: > 0 }
                ? Context.ViewSettings.RowHeight
                : -1;

            // The height is set through PropertyUtils by property name, because ListControl is
            // only known as an object.
            PropertyUtils.SetValue(ListControl, "RowHeight", false, height);
        }

        protected virtual async void OnDataSourceChanged(object sender, EventArgs e)
        {
            // Update Component pending data after pending data source updates
            var changedListFocusedItem = false;
            var changedListSelectedItems = false;

            if (_pendingFocusedRecord != null || _pendingSelectedRecords != null)
            {
                // Read before the pending fields are cleared, so these getters return the pending
                // values.
                var record = FocusedRecord;
                var records = SelectedRecords;

                var list = List;
                var ds = await list.GetDataSourceAsync();
                // If the list was rebuilt or its source replaced during the await, this result is
                // stale. Returning keeps the pending values for the next DataSourceChanged.
                if (list != List || ds != List.DataSource) // Async changed from other place
                    return;

                if (_pendingFocusedRecord != null)
                {
                    // Backing fields are written directly so no event fires mid-update; the events
                    // are raised below, after the components window has the new source.
                    var previousFocused = _listFocusedItem;
                    _pendingFocusedRecord = null;
                    var row = ds.GetRowByKey(record);
                    // A key with no row keeps the previous focused item, and then no change is
                    // reported.
                    if (row != null)
                        _listFocusedItem = row;
                    changedListFocusedItem = !Equals(_listFocusedItem, previousFocused);
                }

                if (_pendingSelectedRecords != null)
                {
                    var previousSelected = _listSelectedItems;
                    _pendingSelectedRecords = null;
                    _listSelectedItems = ds.GetRowsByKeys(records);
                    // Compared with ComparerUtils rather than by reference, to decide whether
                    // SelectedRecordsChanged must be raised.
                    changedListSelectedItems = !ComparerUtils.Equals(_listSelectedItems, previousSelected);
                }
            }

            ChangeComponentsDataSource();

            // Notify UI about focused/selected records changes
            if (changedListFocusedItem || changedListSelectedItems)
            {
                try
                {
                    if (changedListFocusedItem)
                        OnFocusedItemChanged();
                    if (changedListSelectedItems)
                        OnSelectedItemsChanged();
                }
                catch (Exception exc)
                {
                    // Shown to the user, because an exception leaving an async void handler would
                    // not reach any caller.
                    UIManager.ShowError(exc);
                }
            }
        }

        /// <summary>
        /// Applies the same key-or-row rule as the FocusedRecord getter.
        /// </summary>
        protected object GetItemOrKey(IListReportDataSourceRecord row)
        {
            if (!UseKeyAsRecordValue)
                return row;

            return row.Key;
        }

        #endregion
        #region Methods

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void OnViewCreated()
        {
            Initializing?.Invoke(this, EventArgs.Empty);

            // Removing before adding keeps one subscription when the setter has already subscribed
            // or the view is created again.
            if (_context != null)
            {
                _context.ModelChanged -= OnContextModelChanged;
                _context.ModelChanged += OnContextModelChanged;
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void OnViewDestroyed()
        {
            if (_context != null)
                _context.ModelChanged -= OnContextModelChanged;

            // Unsubscribing here pairs with OnViewCreated, which subscribes again when a new view
            // appears.
            DisposeComponents();
        }
        
        public async Task ShowSettingsAsync()
        {
            if (Context == null)
                return;

            // While the dialog is open, model changes are only flagged; ResumeContextChanged then
            // runs a single reset for all of them.
            SuspendContextChanged();
            try
            {
                await UIManager.ShowWindowAsync(new ReportSettingsViewModel(Context));
            }
            finally
            {
                ResumeContextChanged();
            }
        }

        #endregion
        #region Action(s)

        [UICommand(UICommandSection.None, UIKey.None, 430)]
        public void OnListGotFocus()
        {
            // Carries out the reload deferred by a filter edit without AutoRefresh.
            if (_needReload)
                ResetData();
        }
        private void OnContextModelChanged(object sender, EventArgs e)
        {
            // While suspended, the change is only flagged and handled on the final resume.
            if (_suspendContextChanged == 0)
                OnContextModelChanged();
            else
                _resetPending = true;
        }
        /// <summary>
        /// Rebuilds the list and filters, reapplies the row height, then checks whether the filter
        /// panel must appear or disappear.
        /// </summary>
        private void OnContextModelChanged()
        {
            ResetData();
            ResetFilters();

            SetRowHeight();
            RecreateLayoutIfNeeded();
        }
        private void SuspendContextChanged()
        {
            _suspendContextChanged++;
        }
        private void ResumeContextChanged(bool suppress = false)
        {
            // Calls nest: after two suspends, the first resume leaves the counter at 1 and does
            // nothing, and the second runs the deferred reset. With suppress set, the flag is
            // cleared without a reset.
            if (--_suspendContextChanged == 0 && _resetPending)
            {
                _resetPending = false;
                if (!suppress)
                    OnContextModelChanged();
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ShowComponents()
        {
            var ctx = Context;
            if (ctx == null)
                return;

            var ds = DataSource;
            // The window needs a loaded data source, so nothing opens before loading.
            if (ds == null)
                return;

            // The window model is reused across calls and only given the current data source.
            if (_components == null)
                _components = new FenraNix.Reports.UI.Designer.ViewModels.ComponentTemplateListViewModel(ctx, ds);
            else
                _components.DataSource = ds;

            _components.ShowWindow();
        }
        private void ChangeComponentsDataSource()
        {
            if (_components != null)
                _components.DataSource = DataSource;
        }
        private void DisposeComponents()
        {
            if (_components != null)
            {
                // Exceptions from Dispose are swallowed, and the field is always cleared so the
                // next ShowComponents builds a new window.
                try
                {
                    _components.Dispose();
                }
                catch { }
                finally
                {
                    _components = null;
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [UICommand(UICommandSection.None, UIKey.None, 508)]
        public IUICommandResult OnRecordEnter(IListReportDataSourceRecord item)
        {
            // The row is focused first, so FocusedRecordChanged fires before the macro is
            // resolved.
            ListFocusedItem = item;
            return OnRecordEnterCore(item);
        }
        protected virtual IUICommandResult OnRecordEnterCore(IListReportDataSourceRecord item)
        {
            var macro = Context?.View?.Definition.Metadata.HyperlinkMacro;
            return ResolveFocusedItemMacro(macro, item);
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        [UICommand(UICommandSection.None, UIKey.None, 521)]
        public IUICommandResult OnAdd()
        {
            return OnAddCore();
        }
        protected virtual IUICommandResult OnAddCore()
        {
            var macro = Context?.View?.Definition.Metadata.AddHyperlinkMacro;
            // Returns null when no add macro is configured.
            return !string.IsNullOrWhiteSpace(macro) ? UICommand.Link(macro) : null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [UICommand(UICommandSection.None, UIKey.None, 533)]
        public IUICommandResult OnDelete(IListReportDataSourceRecord item)
        {
            ListFocusedItem = item;
            return OnDeleteCore(item);
        }
        /// <summary>
        /// Resolves HyperlinkMacro against the row, the same way OnRecordEnterCore does.
        /// </summary>
        protected virtual IUICommandResult OnDeleteCore(IListReportDataSourceRecord item)
        {
            var macro = Context?.View?.Definition.Metadata.HyperlinkMacro;
            return ResolveFocusedItemMacro(macro, item);
        }

        private IUICommandResult ResolveFocusedItemMacro(string macro, IListReportDataSourceRecord item)
        {
            // Each name in braces is read from the row under the definition name and a slash; for
            // example, with definition Orders, the macro "open?id={Id}" reads item["Orders/Id"].
            return string.IsNullOrWhiteSpace(macro) ? null : UICommand.Link(macro.ResolveMacro('{', '}', name => item[Context.View.Definition.Name + "/" + name]?.ToString()));
        }

        /// <summary>
        /// Deprecated method. Please use <see cref="Refresh"/> instead.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Please use Refresh instead.")]
        public void RequestRefresh()
        {
            // Does the same as Refresh.
            ResetData();
        }

        #endregion
        #region Extensions

        protected virtual void OnFocusedItemChanged()
        {
            FocusedRecordChanged?.Invoke(this, EventArgs.Empty);
        }
        protected virtual void OnSelectedItemsChanged()
        {
            SelectedRecordsChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void ModifyListAttribute(UIListAttribute attribute)
        {
            // Do not show filters
            if (!_currentLayoutHasFilters)
                attribute.FiltersViewProperty = null;

            // The menu is hidden in every layout, not only in layouts without filters.
            attribute.ShowMenu = false;
        }

        #endregion

        [EditorBrowsable(EditorBrowsableState.Never)]
        public IStateContainer StateContainer => this;
        object IStateContainer.this[string name]
        {
            get
            {
                if (Context == null)
                    return null;

                // The list's layout is stored on the context, so it moves with the context's
                // settings.
                if (name == ListKey)
                    return Context?.ViewLayout;

                // A splitter never stored (its position 0) leaves the filters shown.
                if (name.EndsWith("/Splitter", StringComparison.Ordinal))
                    return _filtersSplitterLayout ?? (_filtersSplitterLayout = new SplitterLayoutModel()
                    {
                        Collapsed = Context.ViewSettings.FiltersSpliterPosition > 0 && Context.ViewSettings.FiltersVisible == false,
                        Position = Context.ViewSettings.FiltersSpliterPosition
                    });

                return null;
            }
            set
            {
                if (Context == null)
                    return;

                if (name == ListKey)
                    Context.ViewLayout = value;

                else if (name.EndsWith("/Splitter", StringComparison.Ordinal) && value is SplitterLayoutModel splitterState)
                {
                    // The model is cached so the getter returns what the view last stored.
                    // Collapsed is saved as FiltersVisible false.
                    _filtersSplitterLayout = splitterState;
                    Context.ViewSettings.FiltersSpliterPosition = splitterState.Position;
                    Context.ViewSettings.FiltersVisible = !splitterState.Collapsed;
                }
            }
        }

        #region PropertyChanged

        [EditorBrowsable(EditorBrowsableState.Never)]
        public event PropertyChangedEventHandler PropertyChanged;
        private void RecreateLayoutIfNeeded()
        {
            // If filter presence has not changed, only the filters' own layout is refreshed.
            // Otherwise a null property name tells the view that every property changed, so it
            // fetches a new type descriptor.
            if (_currentLayoutHasFilters == NeedFilters)
            {
                if (_currentLayoutHasFilters)
                    ((ReportControlFiltersViewModel)ListFilters).RecreateLayoutIfNeeded();
            }
            else PropertyChanged?.Invoke(this, new(null));
        }

        #endregion

        #region Private

        private ReportSource _list;
        private bool _currentLayoutHasFilters;
        private object _listFilters;
        private object _listFocusedItem;
        private IList _listSelectedItems;
        private FenraNix.UI.Components.States.SplitterLayoutModel _filtersSplitterLayout;
        /// <summary>
        /// Set by a filter edit without AutoRefresh, and consumed by OnListGotFocus.
        /// </summary>
        private bool _needReload;
        private object _pendingFocusedRecord;
        private IList _pendingSelectedRecords;
        /// <summary>
        /// Nesting depth of SuspendContextChanged calls; model changes run only when it is 0.
        /// </summary>
        private int _suspendContextChanged;
        private bool _resetPending;

        /// <summary>
        /// True only when filters are enabled and the filters view model has at least one visible
        /// filter; reading it creates ListFilters.
        /// </summary>
        private bool NeedFilters => IsFilersVisible && (ListFilters as ReportControlFiltersViewModel)?.GetVisibleFilters().Any() == true;
        ITypeDescriptor ICustomTypeDescriptorProvider.GetTypeDescriptor()
        {
            // First finds the List property by ListKey and throws if the property is renamed and
            // the constant is not.
            var builder = new TypeDescriptorBuilder(GetType(), true, true);
            var listAtt = builder.Properties.First(x => x.Name == ListKey).Attributes.OfType<UIListAttribute>().First();

            // Records which layout was built, so RecreateLayoutIfNeeded can tell when filter
            // presence changes.
            _currentLayoutHasFilters = NeedFilters;

            ModifyListAttribute(listAtt);

            return builder.Create();
        }

        #endregion
        #region Overrides

        public override string ToString()
        {
            // Falls back to the type name when there is no context.
            return Context?.View.Definition.DisplayName ?? base.ToString();
        }

        #endregion
    }
}
