/*
 * Edits the list of import procedures. The add and remove commands work on the view model's Models
 * list and then call Refresh. Apply writes that list back to Settings.Model.
 */
using Zalledor.UI;
using Zalledor.UI.Controllers;
using ImportPlugin.Models;
using ImportPlugin.UI.ViewModels;
using ImportPlugin.UI.ViewModels.ProcedureDesigner;
using System;
using System.Linq;
using System.ComponentModel;
using FenraNix.UI.Annotations;
using FenraNix.UI;

namespace ImportPlugin.UI.Controllers
{
    public class ProcedureListController : AllarenController<ProcedureListVM>
    {
        protected override void OnApply(ProcedureListVM vm)
        {
            // Every procedure view model is refreshed before the model list is stored in the
            // settings.
            foreach (var item in vm.Procedures)
                item.Refresh();

            Settings.Model = vm.Models;
        }

        [DisplayName("Dodaj procedurę")]
        [UIIcon(typeof(AllarenIcons), nameof(AllarenIcons.Plus))]
        [UICommand]
        public void AddProcedure(ProcedureListVM vm)
        {
            // Each new procedure gets a fresh GUID string as its ID, and RemoveProcedure later
            // finds models by that ID.
            vm.Models.Add(new ProcedureModel() { ID = Guid.NewGuid().ToString() });
            vm.Refresh();
            // The new procedure's page is the one shown.
            vm.Focused = vm.Procedures.Last();
        }

        [DisplayName("Usuń procedurę")]
        [UIIcon(typeof(AllarenIcons), nameof(AllarenIcons.Minus))]
        [UICommand]
        public void RemoveProcedure(ProcedureListVM vm)
        {
            if (vm.Focused == null)
                return;

            // The model is matched by ID rather than by reference, using the ID of the focused
            // procedure's model.
            var procModel = vm.Models.FirstOrDefault(x => x.ID.Equals(vm.Focused.Procedure.Model.ID));
            vm.Models.Remove(procModel);
            vm.Refresh();
        }
    }
}
