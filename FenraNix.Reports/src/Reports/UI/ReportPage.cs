/*
 * Hosts one list view as a report page, restoring its grid context from a settings container when
 * constructed and writing it back when the view is destroyed. A stored context is used only if it
 * belongs to the same view and has columns; otherwise the optional provider, the view's report
 * template, or a new context with the first five columns takes its place. The mode turns the grid
 * into an editable list or a single or multiple selection picker, and in the selection modes Enter
 * and the Select command both request OK.
 */
using System;
using System.ComponentModel;
using System.Linq;
using FenraNix.Reports.Data;
using FenraNix.Reports.Settings;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components;
using FenraNix.Utils;

namespace FenraNix.Reports.UI
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ReportPage : ReportComponent
    {
        private ReportPageMode Mode { get; }
        public ReportUnit ListUnit { get; }
        public string ListName { get; private set; }
        public IStateContainer SettingsContext { get; }
        /// <summary>
        /// Optional factory, consulted only when no usable stored context exists.
        /// </summary>
        private Func<ReportViewExplorer, ListReportContext> ContextProvider { get; }

        public ListReportContext GridContext
        {
            get => Context;
            set => Context = value;
        }

        /// <summary>
        /// Raised after the page settings have been saved.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public EventHandler ViewDestroyed;

        /// <summary>
        /// listName may be null, in which case the view is taken from the stored context's
        /// ViewName.
        /// </summary>
        public ReportPage(ReportUnit listUnit, IStateContainer settingsContext, string listName, ReportPageMode mode = ReportPageMode.None, Func<ReportViewExplorer, ListReportContext> defaultContextProvider = null)
        {
            Guard.ArgumentNotNull(listUnit, nameof(listUnit));

            ListUnit = listUnit;
            SettingsContext = settingsContext;
            ListName = listName;
            Mode = mode;
            ContextProvider = defaultContextProvider;

            RecreateGridContext();
        }

        private void RecreateGridContext()
        {
            var gridContext = default(ListReportContext);
            if (SettingsContext != null)
                gridContext = SettingsContext["GridContext"] as ListReportContext;

            var viewExplorer = ListName != null ? new ReportViewExplorer(ListUnit, ListName) : null;
            // A stored context that belongs to another view is discarded.
            if (gridContext != null && viewExplorer != null && gridContext.ViewName != viewExplorer.CurrentView.Name)
                gridContext = null;

            // With no listName, ListName adopts the stored view name, but only if the unit still
            // defines that view.
            if (gridContext != null && viewExplorer == null)
                if (gridContext.ViewName is { } viewName && !string.IsNullOrEmpty(viewName))
                    if (ListUnit.ViewDefinitionProvider[viewName] is { } viewDefinition)
                    {
                        ListName = viewName;
                        viewExplorer = new ReportViewExplorer(ListUnit, viewDefinition);
                    }

            // When neither source names a view, GridContext is left unset.
            if (viewExplorer == null)
                return;

            // A stored context without column data is treated as missing.
            if (gridContext == null || gridContext.SectionData.Count == 0)
            {
                gridContext = (ContextProvider != null ? ContextProvider(viewExplorer) : null)
                           ?? viewExplorer.CurrentView.Definition.Metadata.CreateReportTemplate()?.GridContext
                           ?? new ListReportContext(viewExplorer);

                if (gridContext.SectionData.Count == 0)
                {
                    var defaultItems = viewExplorer.GetColumns().Take(5).Select(x => new ListReportContextColumnSettings(x)).ToList();
                    gridContext.SectionData.AddRange(defaultItems);
                }
            }

            // Binds contexts that do not have a directory yet, such as newly created or
            // deserialized ones, to the current view.
            if (gridContext.Directory == null)
                gridContext.Initialize(viewExplorer);

            GridContext = gridContext;
        }
        protected override void ModifyListAttribute(UIListAttribute attribute)
        {
            base.ModifyListAttribute(attribute);

            // Select and SelectMany make the list a picker; every other mode keeps it editable.
            switch (Mode)
            {
                case ReportPageMode.Select:
                    attribute.SelectMode = UIListSelectMode.Single;
                    break;
                case ReportPageMode.SelectMany:
                    attribute.SelectMode = UIListSelectMode.Multiple;
                    break;
                case ReportPageMode.None:
                default:
                    attribute.SelectMode = UIListSelectMode.Editable;
                    break;
            }
        }

        [DisplayName("Select")]
        [UICommand(UICommandSection.Main, UIKey.Enter, 129, StatusMethod = nameof(CanOk))]
        public IUICommandResult Ok()
        {
            return UICommand.RequestOk();
        }
        public IUICommandStatus CanOk()
        {
            // Enabled only in the selection modes.
            return UICommandStatus.CreateAbsolute(Mode != ReportPageMode.None);
        }

        protected override IUICommandResult OnRecordEnterCore(IListReportDataSourceRecord item)
        {
            // In selection modes Enter confirms the record instead of running the default record
            // action.
            if (Mode == ReportPageMode.None)
                return base.OnRecordEnterCore(item);
            return UICommand.RequestOk();
        }

        public override void OnViewDestroyed()
        {
            base.OnViewDestroyed();
            SavePageSettings();
            ViewDestroyed?.Invoke(this, EventArgs.Empty);
        }
        private void SavePageSettings()
        {
            // Stores under the same "GridContext" key that RecreateGridContext reads, then calls a
            // Save method found by reflection on the container's runtime type, if it has one.
            if (SettingsContext != null)
            {
                SettingsContext["GridContext"] = GridContext;
                MethodUtils.Get(SettingsContext.GetType(), "Save", false, true)?.Invoke(SettingsContext, null);
            }
        }
    }
}
