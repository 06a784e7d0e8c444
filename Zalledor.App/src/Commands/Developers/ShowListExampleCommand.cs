/*
 * Opens a developer-only dialog with linked list reports: a client list that switches between a
 * database query and an in-memory collection, plus event and document lists filtered by the
 * focused client. The view model builds each list lazily on its first read and caches it. Changing
 * the focused client drops the cached dependent lists and raises change notifications, so the UI
 * reads them again. The controller supplies the dialog's commands: switching the client source,
 * recreating the client lists, reading the first event cell, and several empty menu entries.
 */
using System;
using System.ComponentModel;
using System.Linq;
using FenraNix.Reports.UI;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components;
using FenraNix.UI.Services;
using FenraNix.Reports.Expressions;
using FenraNix.Reports.Data;
using Zalledor.App.Attributes;
using Zalledor.UI;
using Zalledor.UI.Attributes;
using Zalledor.UI.Reports;
using Zalledor.UI.ViewModels;
using Zalledor.Settings;
using UIAllarenListReportAttribute = FenraNix.Reports.UI.Attributes.UIListReportAttribute;

namespace Zalledor.App.Commands.Developers
{
    [AllarenAppCommandExport]
    [AllarenAppCommandExport(AllarenAppElementUsage.ControlPanel)]
    class ShowListExampleCommand : AllarenAppCommand
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.Programisci;
        public override string Caption => Resources.Names.ShowListExampleCommand_Caption_Pokaz_przykladowy_dialog_z_listami;
        public override IUICommandStatus Status => this.GetStatusForAllarenDevelopers();


        public override void Execute()
        {
            // The inner using closes first, so the window is disposed before the view model;
            // ShowDialog blocks until the user closes the dialog.
            using (var model = new ListExampleViewModel())
            {
                using (var dw = AllarenUIManager.CreateDynamicWindow(model))
                {
                    dw.ShowDialog();
                }
            }
        }



        /// <summary>
        /// Grid layout: row 0 holds the switch link, rows 1 and 2 hold the two client lists (only
        /// one is accessible at a time), row 3 holds events and documents side by side, and row 4
        /// holds the selection text.
        /// </summary>
        [UIWindow(UIWindowType.Dialog), UIWindowLayout(MinWidth = 1000, MinHeight = 800)]
        [UIController(typeof(ListExampleController))]
        private class ListExampleViewModel : AllarenViewModelWithSettings
        {
            /// <summary>
            /// A null list field means that list is built again on its next read.
            /// </summary>
            private bool _showQueryListType;
            private ListReportView _clientsQueryList;
            private ListReportView _clientsDataSourceList;
            private ListReportView _eventsList;
            private ListReportView _documentsList;
            private int? _clientsQueryListFocusedRow;
            private int? _clientsDataSourceListFocusedRow;
            private System.Collections.IList _eventsListSelectedRows;


            /// <summary>
            /// Rendered as a link whose text comes from ShowQueryListTypeDisplayName; clicking it
            /// runs the controller's SwitchListView.
            /// </summary>
            [UILayout(0, 0, ColumnSpan = 2), UILabel(Show = false), UIStatic(TextProperty = nameof(ShowQueryListTypeDisplayName), LinkCommandName = nameof(ListExampleController.SwitchListView))]
            public bool ShowQueryListType { get => _showQueryListType; set => SetValue(nameof(ShowQueryListType), ref _showQueryListType, value); }

            [Browsable(false)]
            public string ShowQueryListTypeDisplayName => ShowQueryListType ? Resources.Names.ListExampleViewModel_ShowQueryListTypeDisplayName_Lista_z_zapytania : Resources.Names.ListExampleViewModel_ShowQueryListTypeDisplayName_Lista_z_danych;


            /// <summary>
            /// Accessible only while ShowQueryListType is true. The report's focused row is bound
            /// to ClientsQueryListFocusedRow. Setting null clears the cache, so the next read
            /// builds a new view, which is what RecreateListView relies on.
            /// </summary>
            [UILayout(1, 0, RowSizeMode = FenraNix.UI.SizeMode.Auto, RowSize = 5, ColumnSpan = 2), UILabel(Show = false), UIAccess(nameof(ShowQueryListType), true), UIAllarenListReport(FocusedRowProperty = nameof(ClientsQueryListFocusedRow))]
            public ListReportView ClientsQueryList { get => _clientsQueryList ?? (_clientsQueryList = CreateClientsQueryList()); set => SetValue(nameof(ClientsQueryList), ref _clientsQueryList, value); }
            [Browsable(false)]
            public int? ClientsQueryListFocusedRow
            {
                get => _clientsQueryListFocusedRow;
                set
                {
                    // Only a real change of focus clears the dependent lists and shows them
                    // again: their next read rebuilds them with the new client filter.
                    if (SetValue(nameof(ClientsQueryListFocusedRow), ref _clientsQueryListFocusedRow, value))
                    {
                        _eventsList = null;
                        _documentsList = null;
                        CallPropertyChanged(nameof(EventsList));
                        CallPropertyChanged(nameof(DocumentsList));
                    }
                }
            }


            /// <summary>
            /// Mirror of the query list: accessible while ShowQueryListType is false, with its
            /// focus bound to ClientsDataSourceListFocusedRow.
            /// </summary>
            [UILayout(2, 0, RowSizeMode = FenraNix.UI.SizeMode.Auto, RowSize = 5, ColumnSpan = 2), UILabel(Show = false), UIAccess(nameof(ShowQueryListType), false), UIAllarenListReport(FocusedRowProperty = nameof(ClientsDataSourceListFocusedRow))]
            public ListReportView ClientsDataSourceList { get => _clientsDataSourceList ?? (_clientsDataSourceList = CreateClientsDataSourceList()); set => SetValue(nameof(ClientsDataSourceList), ref _clientsDataSourceList, value); }
            [Browsable(false)]
            public int? ClientsDataSourceListFocusedRow
            {
                get => _clientsDataSourceListFocusedRow;
                set
                {
                    // Same invalidation as the query list, so a focus change in either source
                    // resets the events and documents lists.
                    if (SetValue(nameof(ClientsDataSourceListFocusedRow), ref _clientsDataSourceListFocusedRow, value))
                    {
                        _eventsList = null;
                        _documentsList = null;
                        CallPropertyChanged(nameof(EventsList));
                        CallPropertyChanged(nameof(DocumentsList));
                    }
                }
            }


            /// <summary>
            /// Whatever value the focused-row binding of the currently shown client list reports is
            /// used as the client id in both filters.
            /// </summary>
            [Browsable(false)]
            public int? SelectedClientId => ShowQueryListType ? ClientsQueryListFocusedRow : ClientsDataSourceListFocusedRow;


            [UILayout(3, 0, RowSizeMode = FenraNix.UI.SizeMode.Auto, RowSize = 4), UILabel(Show = false), UIAllarenListReport(SelectMode = UIListSelectMode.MultiRectangle, SelectedRowsProperty = nameof(EventsListSelectedRows))]
            public ListReportView EventsList { get => _eventsList ?? (_eventsList = CreateEventsList()); set { } }
            [Browsable(false)]
            public System.Collections.IList EventsListSelectedRows
            {
                get => _eventsListSelectedRows;
                set
                {
                    // Each selection change rebuilds the SelectedItems text; a null selection
                    // yields an empty string, otherwise the rows' string forms are joined with ",
                    // ".
                    _eventsListSelectedRows = value;
                    SelectedItems = _eventsListSelectedRows == null ? "" : AllarenDataHelper.JoinWithoutNullOrEmpty(", ", _eventsListSelectedRows.Cast<object>().Select(x => x?.ToString()));
                }
            }


            [UILayout(3, 1, RowSizeMode = FenraNix.UI.SizeMode.Auto), UILabel(Show = false)]
            public ListReportView DocumentsList { get => _documentsList ?? (_documentsList = CreateDocumentsList()); set { } }


            [UILayout(4, 0)]
            public string SelectedItems { get; private set; }


            private ListReportView CreateClientsQueryList()
            {
                // The query is capped at 100 rows. The view is tied to the source view of the
                // Klient data type and keeps its settings in a child context named after the
                // property.
                var sql = $@"SELECT * FROM tb_klient LIMIT 100";
                return ListReportManager.CreateListReportViewFromQuery(ListReportManager.PrimaryUnitManager.GetSourceViewNameFromDataType(Internal.Enums.eDataType.Klient), sql, SettingsManager.CreateChildContext(Settings.SettingOwnerType.ViewDynamic, nameof(ClientsQueryList)), new Guid("C2DB2126-5E0F-43E0-BFF5-7E8CB9BDFD6B"));
            }
            private ListReportView CreateClientsDataSourceList()
            {
                var data = new System.Collections.Generic.List<DataSourceItem>();
                // Counting from 1 while i < 200 gives 199 items with IDs 1 to 199, each with
                // Client equal to its ID.
                for (var i = 1; i < 200; i++)
                    data.Add(new DataSourceItem { ID = i, Title = $"Klient o ID = {i}", Client = i });

                return ListReportManager.CreateListReportViewFromDataSource(data, SettingsManager.CreateChildContext(Settings.SettingOwnerType.ViewDynamic, nameof(ClientsDataSourceList)), new Guid("0C878D33-04B9-4A39-9ED3-4C9D2B5E0FCF"));
            }
            private ListReportView CreateEventsList()
            {
                // Built from the view named Zdarzenia; without a selected client no filter is set
                // and all rows are listed.
                var result = ListReportManager.CreateListReportView("Zdarzenia", SettingsManager.CreateChildContext(Settings.SettingOwnerType.ViewDynamic, nameof(EventsList)), new Guid("F832C969-7A15-4E00-A765-7F0BB4B0E50B"));

                if (SelectedClientId != null)
                {
                    var context = result.Context;
                    var filterField = context.Directory.GetColumn("Klient");

                    var filterLeft = ReportViewFilterHelper.CreateColumnOperand(filterField);
                    // Keeps only rows whose Klient column equals the selected id, e.g. id 5 keeps
                    // rows with Klient = 5.
                    context.InternalFilter = Filter.Binary(filterLeft, BinaryOperatorType.Equal, SelectedClientId);
                }

                return result;
            }
            private ListReportView CreateDocumentsList()
            {
                // Same pattern as the events list, but with no fixed Guid and filtered on the
                // KlientNabywca column.
                var result = ListReportManager.CreateListReportView("Dokumenty", SettingsManager.CreateChildContext(Settings.SettingOwnerType.ViewDynamic, nameof(DocumentsList)));

                if (SelectedClientId != null)
                {
                    var context = result.Context;
                    var filterField = context.Directory.GetColumn("KlientNabywca");

                    var filterLeft = ReportViewFilterHelper.CreateColumnOperand(filterField);
                    context.InternalFilter = Filter.Binary(filterLeft, BinaryOperatorType.Equal, SelectedClientId);
                }

                return result;
            }

            public override string ToString() => Resources.Names.ShowListExampleCommand_Caption_Pokaz_przykladowy_dialog_z_listami;
        }
        private class ListExampleController
        {
            [UICommand(194, Shortcut = UIKey.F3)]
            public void SwitchListView(ListExampleViewModel model) => model.ShowQueryListType = !model.ShowQueryListType;
            public IUICommandStatus CanSwitchListView() => UICommandStatus.AvailableHidden;

            [UICommand(UIKey.F5, order: 201)]
            public void RecreateListView(ListExampleViewModel model)
            {
                // Both client lists are rebuilt on their next read; the focused-row values and the
                // dependent lists stay as they are.
                model.ClientsDataSourceList = null;
                model.ClientsQueryList = null;
            }

            [UICommand(UICommandSection.Menu, order: 208)]
            public void ShowEventsFirstColumn(ListExampleViewModel model)
            {
                // The first column's path is read before the load checks below, so that section
                // entry must exist even when no data is loaded.
                var fullPath = model.EventsList.Context.SectionData[0].FullPath;

                // There are three outcomes: not loaded, loaded but empty, or the value in that
                // column at row 0.
                if (!model.EventsList.DataSource.IsLoaded)
                    AllarenUIManager.ShowMessage(this, DataStateType.Error, "Events data source is not loaded.");
                else if (model.EventsList.DataSource.RowCount == 0)
                    AllarenUIManager.ShowMessage(this, DataStateType.Error, "Events data source has no records.");
                else
                {
                    var value = model.EventsList.DataSource.GetValue(fullPath, 0);
                    AllarenUIManager.ShowMessage(this, DataStateType.Information, $"Events first column and row value is '{value}'.");
                }
            }

            /// <summary>
            /// Empty menu entries, placed at orders 228 to 237 in steps of 3.
            /// </summary>
            [UICommand(UICommandSection.Menu, order: 228)]
            public void Function2(ListExampleViewModel model) { }
            [UICommand(UICommandSection.Menu, order: 231)]
            public void Function3(ListExampleViewModel model) { }
            [UICommand(UICommandSection.Menu, order: 234)]
            public void Function4(ListExampleViewModel model) { }
            [UICommand(UICommandSection.Menu, order: 237)]
            public void Function5(ListExampleViewModel model) { }
        }


        /// <summary>
        /// Item type of the in-memory client list; Client is tied to the foreign view Klienci.
        /// </summary>
        [UIDisplay(typeof(Resources.Models))]
        private class DataSourceItem
        {
            [UIListColumn]
            public int ID { get; set; }
            [UIListColumn]
            public string Title { get; set; }
            [UIListColumn(ForeignViewName = "Klienci")]
            public int Client { get; set; }
        }
    }
}
