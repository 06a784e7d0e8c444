/*
 * Opens the mobile layout designer for a view layout. It builds a unit from the owning view's unit
 * model so the designer can explore that view, and stores the designed layout back on the model.
 */
using System;
using FenraNix.Collections;
using FenraNix.Reports.Data;
using FenraNix.Reports.Models;
using FenraNix.Reports.Settings;
using FenraNix.Reports.UI.ViewModels;
using FenraNix.UI;
using FenraNix.UI.Annotations;

namespace FenraNix.Reports.UI.Controllers
{
    class ReportViewLayoutController : BaseController
    {
        [UIGroup(nameof(Reports))]
        [UICommand(12, Shortcut = UIKey.F3)]
        public async void EditLayoutTemplate(ReportViewLayoutModel model)
        {
            var view = model.GetView();

            var unitModel = view.GetUnitModel();
            var unit = ReportManager.CreateUnitFromModel(unitModel, unitModel.SourceProvider, true);
            var viewExplorer = new ReportViewExplorer(unit.GetView(view.Name));
            var vm = new ReportMobileLayoutDesignerViewModel(model.Layout, viewExplorer);

            var result = await UIManager.ShowWindowAsync(vm);
            // Any window result other than true, including null, leaves the existing layout
            // untouched.
            if (result.Result != true)
                return;

            model.Layout = vm.CreateLayout();
        }
    }
}
