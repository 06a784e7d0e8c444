/*
 * Keeps the designer's list of pivot and chart component templates for a list report context,
 * filling it from the context and writing it back. The constructor checks both arguments and loads
 * the pivots, then the charts, each sorted by name, into Templates. Only after that does it set
 * Initialized. Save rebuilds the context's Charts and Pivots from Templates by type, and
 * OnComponentChanged calls it, so a template's change report rewrites the context at once. Data
 * source changes are passed on to each template. Dispose closes the window, drops both references
 * and disposes every template.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using FenraNix.Reports.Data;
using FenraNix.Reports.Settings;
using FenraNix.Reports.UI.Designer.Controllers;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components;
using FenraNix.Utils;
using ListAttribute = FenraNix.UI.Annotations.UIListAttribute;
namespace FenraNix.Reports.UI.Designer.ViewModels
{
    [UIControllerAttribute(typeof(ComponentTemplateListController))]
    [UIWindowLayout(MinWidth = 400, MinHeight = 450)]
    internal class ComponentTemplateListViewModel : TreeRelationModelBase, IDisposable
    {
        private ListReportContext _context;
        private ListReportDataSource _dataSource;
        private ChildCollection<ComponentTemplateViewModel> _templates;
        private ComponentTemplateViewModel _templatesFocusedItem;



        protected override int Version => 0;

        internal bool Initialized { get; private set; }
        internal ListReportContext Context => _context;
        internal ListReportDataSource DataSource
        {
            get => _dataSource;
            set
            {
                // Templates are told about a new data source only when the reference actually
                // changes, so assigning the same instance again does nothing.
                if (_dataSource != value)
                {
                    _dataSource = value;
                    OnDataSourceChanged();
                }
            }
        }


        [UIInject]
        public UIPlatform Platform { get; set; }



        [UILayout(40, RowSizeMode = SizeMode.Fill)]
        [ListAttribute(ViewType = UIListViewType.Tile, ReadOnly = true, Editable = true, ShowMenu = false, ShowFind = false, SelectMode = UIListSelectMode.Single, EnterCommand = "Select", AddCommand = "Add", DeleteCommand = "Remove", FocusedItemProperty = nameof(TemplatesFocusedItem))]
        public IList<ComponentTemplateViewModel> Templates => GetOrCreateChildCollection(ref _templates);

        [Browsable(false)]
        public ComponentTemplateViewModel TemplatesFocusedItem
        {
            // Focus falls back to the first template when none is set. With an empty list this
            // stays null and is tried again on the next read, and the fallback raises no change
            // notification.
            get => _templatesFocusedItem ?? (_templatesFocusedItem = Templates.FirstOrDefault());
            set
            {
                if (_templatesFocusedItem != value)
                {
                    _templatesFocusedItem = value;
                    CallPropertyChanged(nameof(TemplatesFocusedItem));
                }
            }
        }



        public ComponentTemplateListViewModel(ListReportContext context, ListReportDataSource dataSource)
        {
            Guard.ArgumentNotNull(context, nameof(context));
            Guard.ArgumentNotNull(dataSource, nameof(dataSource));

            this._context = context;
            this._dataSource = dataSource;

            // Load runs before Initialized is set, so code that checks Initialized sees false
            // while the list is first filled.
            Load();
            Initialized = true;
        }



        private void Load()
        {
            // Each group is sorted by Name on its own, and pivots go before charts. For example,
            // pivots "B" and "A" with chart "C" give the order A, B, C.
            var pivots = Context.Pivots.OrderBy(x => x.Name).Select(template => new ComponentTemplateViewModel(this, ComponentTemplateType.Pivot, template.Name, template.Layout)).ToList();
            var charts = Context.Charts.OrderBy(x => x.Name).Select(template => new ComponentTemplateViewModel(this, ComponentTemplateType.Chart, template.Name, template.Layout)).ToList();

            // The list is cleared first so that Load replaces its contents instead of adding to
            // them.
            Templates.Clear();
            Templates.AddRange(pivots);
            Templates.AddRange(charts);
        }
        internal void Save()
        {
            // Dispose sets the context to null, so a Save after disposal does nothing.
            if (Context == null)
                return;

            // Charts is rebuilt from scratch in the current Templates order, so templates removed
            // from the list also disappear from the context.
            Context.Charts.Clear();
            Context.Charts.AddRange(Templates.Where(x => x.Type == ComponentTemplateType.Chart).Select(x => new ListReportContextChart { Name = x.Name, Layout = x.Layout }));

            Context.Pivots.Clear();
            Context.Pivots.AddRange(Templates.Where(x => x.Type == ComponentTemplateType.Pivot).Select(x => new ListReportContextPivot { Name = x.Name, Layout = x.Layout }));
        }
        internal void OnComponentChanged(ComponentTemplateViewModel template)
        {
            Save();
        }
        private void OnDataSourceChanged()
        {
            foreach (var toolboxControl in Templates)
                toolboxControl.OnDataSourceChanged();
        }


        public void ShowWindow()
        {
            if (UIManager.FindWindowByContext(this) != null)
                return;

            UIManager.ShowWindowAsync(this);
        }
        /// <summary>
        /// The window is closed before the references are dropped. After this, Save returns early
        /// because Context is null.
        /// </summary>
        public void Dispose()
        {
            UIManager.CloseWindow(this);

            _context = null;
            _dataSource = null;

            foreach (var toolboxControl in Templates)
                toolboxControl.Dispose();
        }
        public override string ToString()
        {
            // This text is what the object shows as its display name, for example as a window
            // title.
            return "Komponenty";
        }
    }
}
