using System.Linq;
using System.Threading.Tasks;
using FenraNix.Collections.ObjectModel;
using FenraNix.DB;
using FenraNix.Reports.Data;
using FenraNix.Reports.Models;
using FenraNix.Reports.UI.Controllers;
using FenraNix.Reports.UI.ViewModels;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using IO = System.IO;

namespace FenraNix.Reports.UI.Controllers
{
    class UnitDesignerController : BaseController
    {
        /// <summary>
        /// Builds the unit from the model before any reordering, so the unit sees the views in
        /// their current order. The sorting below runs only when a commit callback is set.
        /// </summary>
        public void OnApply(ReportUnitModel m)
        {
            ReportManager.CreateUnitFromModel(m, m.SourceProvider, true);

            if (m.CommitAction != null)
            {
                // Source views come first, because false sorts before true and the key is "not a
                // source view". Among the rest, non-complex views precede complex ones, and ties
                // are ordered by ListDisplayName.
                var sorted = m.Views
                    .OrderBy(i => i is ReportSourceViewModel != true)
                    .ThenBy(i => i is ReportComplexViewModel)
                    .ThenBy(i => i.ListDisplayName)
                    .ToList();
                // ToList above materializes the sorted copy before Clear. A lazy query would
                // otherwise read the collection it is emptying.
                m.Views.Clear();
                m.Views.AddRange(sorted);

                foreach (var view in m.Views)
                {
                    // Descending order on a bool puts true first, so primary keys come first, then
                    // foreign keys, then the rest, each group ordered by DisplayName.
                    var sortedColumns = view.Columns
                        .OrderByDescending(i => i is ReportViewPrimaryKeyModel)
                        .ThenByDescending(i => i is ReportViewForeignKeyModel)
                        .ThenBy(i => i.DisplayName)
                        .ToList();
                    view.Columns.Clear();
                    view.Columns.AddRange(sortedColumns);
                }

                // The callback receives the model with its views and columns already reordered.
                m.CommitAction(m);
            }
        }

        [UIGroup("General")]
        [UIIcon(typeof(UIPlatformIcons), "Save")]
        [UICommand(UICommandBehavior.Success | UICommandBehavior.NoEdit, default(UIKey))]
        public void Save()
        {
        }

        [UIGroup("General")]
        [UIIcon(typeof(UIPlatformIcons), "Search")]
        [UICommand]
        public async Task<IUICommandResult> SynchronizeAsync(ReportUnitModel model)
        {
            // Load Schema
            DbSchema dbSchema = null;
            // The schema is read inside the background action, and the link is disposed right
            // after. A null schema returns null without opening the sync window.
            await UIManager.ShowProgressAsync(this, UIBackgroundAction.Create("Loading DB schema...", () =>
            {
                using (var link = model.LinkProvider.CreateLink())
                    dbSchema = link.GetSchemaModel();
            }));
            if (dbSchema == null)
                return null;

            // Show
            var controller = new DbSchemaSynchController();
            var context = new UIModelContext(new ViewModels.DbSchemaSynchViewModel(dbSchema, model), controller);
            return UICommand.ShowWindow(context);
        }
        public IUICommandStatus CanSynchronize(ReportUnitModel model)
        {
            // With no link provider, the command is hidden rather than shown as disabled.
            if (model.LinkProvider == null)
                return UICommandStatus.UnavailableHidden;

            return UICommandStatus.Available;
        }


        [UIGroup("Reports")]
        [UIIcon(typeof(UIPlatformIcons), "Add")]
        [UICommand]
        public async void InsertOrUpdateReportUsingQuery(ReportUnitModel model)
        {
            var vm = new ReportFromQueryViewModel(model.LinkProvider, model);
            var result = await UIManager.ShowWindowAsync(vm);
            // A false or null result, such as a cancelled dialog, leaves the model unchanged.
            if (result.Result != true)
                return;

            // Exising
            var existingView = vm.ExistingView;
            if (existingView == null)
            {
                // New
                existingView = vm.CreateAsReport
                    ? new ReportComplexViewModel { QueryBase = vm.Query }
                    : new ReportSourceViewModel { ConstructValue = vm.Query } as ReportViewModel;

                existingView.Name = vm.ReportName;
                existingView.DisplayName = vm.ReportDisplayName;
                model.Views.Add(existingView);
            }
            else
            {
                // For an existing view, only the query is replaced and its other settings are
                // kept. A view that is not complex is treated as a source view.
                if (existingView is ReportComplexViewModel)
                    ((ReportComplexViewModel)existingView).QueryBase = vm.Query;
                else
                    ((ReportSourceViewModel)existingView).ConstructValue = vm.Query;
            }

            // Columns
            foreach (var column in vm.Columns)
            {
                // Skip and NoChanges leave the column untouched, and Remove deletes the matching
                // existing column.
                if (column.Status == ReportFromQueryColumnStatus.Skip || column.Status == ReportFromQueryColumnStatus.NoChanges)
                    continue;

                if (column.Status == ReportFromQueryColumnStatus.Remove)
                {
                    existingView.Columns.Remove(column.ExistingColumn);
                    continue;
                }

                // When the model type is unchanged, the column is kept and only its ColumnType is
                // refreshed. Foreign key columns have no ColumnType here, so they stay as they
                // are.
                if (column.ExistingColumn != null && column.ExistingColumn.ModelType == column.ModelType)
                {
                    if (column.ExistingColumn is ReportViewPrimaryKeyModel)
                        ((ReportViewPrimaryKeyModel)column.ExistingColumn).ColumnType = column.TypeName;
                    else if (column.ExistingColumn is ReportViewCustomColumnModel)
                        ((ReportViewCustomColumnModel)column.ExistingColumn).ColumnType = column.TypeName;
                    continue;
                }

                // When the model type changes, the old column is dropped and a fresh one is built,
                // so none of its other settings carry over.
                if (column.ExistingColumn != null)
                    existingView.Columns.Remove(column.ExistingColumn);

                ReportViewColumnModel newCol;
                // The query column's Alias becomes the key or value expression.
                // DictionaryOrViewName serves as the foreign view for foreign keys and as the
                // dictionary for custom columns.
                if (column.ModelType == ReportViewColumnModelType.PrimaryKey)
                    newCol = new ReportViewPrimaryKeyModel { PrimaryKey = column.Alias, ColumnType = column.TypeName };
                else if (column.ModelType == ReportViewColumnModelType.ForeignKey)
                    newCol = new ReportViewForeignKeyModel { ForeignKey = column.Alias, ForeignViewName = column.DictionaryOrViewName };
                else
                    newCol = new ReportViewCustomColumnModel { ConstructValue = column.Alias, ColumnType = column.TypeName, DictionaryName = column.DictionaryOrViewName };

                newCol.Name = column.Name;
                newCol.DisplayName = column.DisplayName;
                // New columns are appended at the end. OnApply reorders them only when a commit
                // callback is set.
                existingView.Columns.Add(newCol);
            }
        }

        [UIGroup("Reports")]
        [UIIcon(typeof(UIPlatformIcons), "ArrowDown")]
        [UICommand]
        public async Task ImportReportFromFile(ReportUnitModel model)
        {
            var file = await UIManager.SelectFileAsync("*.model|*.model");
            // A null or empty path means no file was chosen, and nothing is added.
            if (string.IsNullOrEmpty(file))
                return;

            // The whole file is read as text, parsed into a view and appended to the unit's views
            // as it is.
            var view = ReportModelManager.LoadViewFromString(IO.File.ReadAllText(file));
            model.Views.Add(view);
        }

        [UIGroup("Dictionaries")]
        [UIIcon(typeof(UIPlatformIcons), "ArrowDown")]
        [UICommand]
        public async Task ImportDictionaryFromFile(ReportUnitModel model)
        {
            var file = await UIManager.SelectFileAsync("*.model|*.model");
            if (string.IsNullOrEmpty(file))
                return;

            // Works the same way as the report import, but parses a dictionary and appends it to
            // the unit's dictionaries.
            var dic = ReportModelManager.LoadDictionaryFromString(IO.File.ReadAllText(file));
            model.Dictionaries.Add(dic);
        }
    }
}
