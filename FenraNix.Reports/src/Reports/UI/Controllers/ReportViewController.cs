/*
 * Provides report commands in the Reports group. They export a view to a .model file, clone a view
 * under a numbered name, and edit a source view's grid template in an editor window.
 * CanEditTemplate hides the edit command for complex views and for unit models without a source
 * provider.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using FenraNix.Reports.Data;
using FenraNix.Reports.Models;
using FenraNix.Reports.Settings;
using FenraNix.Reports.UI.ViewModels;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.Utils;

namespace FenraNix.Reports.UI.Controllers
{
    class ReportViewController : BaseController
    {
        [UIGroup(nameof(Reports))]
        [UIIcon(typeof(UIPlatformIcons), nameof(UIPlatformIcons.ArrowUp))]
        [UICommand(16)]
        public async Task ExportReportToFile(ReportViewModel model)
        {
            var file = await UIManager.SelectNewFileAsync("*.model|*.model", PathHelper.CorrectFileName(model.Name) + ".model");
            if (string.IsNullOrEmpty(file))
                return;

            System.IO.File.WriteAllText(file, ReportModelManager.SaveViewToString(model, true));
        }
        [UIGroup(nameof(Reports))]
        [UIIcon(typeof(UIPlatformIcons), nameof(UIPlatformIcons.ContentCopy))]
        [UICommand(28)]
        public void CloneReport(ReportViewModel model)
        {
            var unit = model.GetUnitModel();

            var num = 2;
            // Finds the first free numeric suffix starting at 2; if Sales2 and Sales3 already
            // exist, cloning Sales yields Sales4.
            while (unit.Views.Any(x => x.Name == model.Name + num))
                num++;

            // The clone is made by serializing, replacing every occurrence of the name in the text
            // with the suffixed name, and loading the result back, so the name changes wherever it
            // appears in the serialized view.
            var t = ReportModelManager.LoadViewFromString(ReportModelManager.SaveViewToString(model, false).Replace(model.Name, model.Name + num));

            t.DisplayName = t.DisplayName + " " + num;
            unit.Views.Add(t);
        }

        [UIGroup(nameof(Reports))]
        [UIIcon(typeof(UIPlatformIcons), nameof(UIPlatformIcons.Edit))]
        [UICommand(47, Shortcut = UIKey.F3)]
        public async Task EditTemplate(ReportViewModel model)
        {
            var unitModel = model.GetUnitModel();
            // The unit is built from the unit model so a report context for this view can be
            // created. The model's unit initializer, if set, runs on it first.
            var unit = ReportManager.CreateUnitFromModel(unitModel, unitModel.SourceProvider, true);
            unitModel.UnitInitializer?.Invoke(unit);

            var lrc = ListReportContext.CreateDefault(unit, model.Name);
            var vm = new ReportTemplateEditorViewModel(lrc);

            await UIManager.ShowWindowAsync(vm);
            // The template is replaced only when the editor asks to save. View types not matched
            // below are left unchanged.
            if (!vm.SaveRequested)
                return;

            switch (model)
            {
                case ReportSourceViewModel m:
                    m.Template = new ReportViewTemplate
                    {
                        GridContext = vm.Context
                    };
                    break;
                case ReportComplexViewModel m:
                    m.Template = new ReportViewTemplate
                    {
                        GridContext = vm.Context
                    };
                    break;
            }
        }
        public IUICommandStatus CanEditTemplate(ReportViewModel model)
        {
            var unitModel = model.GetUnitModel();
            if (model.Type == ReportViewType.Complex || unitModel.SourceProvider == null)
                return UICommandStatus.UnavailableHidden;

            return UICommandStatus.Available;
        }
    }
}
