/*
 * Handles the stage commands on a procedure's designer page, which add a stage and remove the
 * focused one. Each command changes the procedure model first and then calls Refresh on the view
 * model, so the stage view models are read again from that model.
 */
using Zalledor.UI;
using Zalledor.UI.Controllers;
using ImportPlugin.UI.ViewModels;
using ImportPlugin.UI.ViewModels.ProcedureDesigner;
using System.ComponentModel;
using FenraNix.UI.Annotations;
using FenraNix.UI;

namespace ImportPlugin.UI.Controllers
{
    public class ProcedureController : AllarenController<ProcedureVM>
    {
        //=== Styling ===

        protected override bool HasApplyButton => false;

        protected override bool HasCancelButton => false;

        protected override bool HasOkButton => false;


        //=== Procedures ===

        [DisplayName("Dodaj etap")]
        [UIIcon(typeof(AllarenIcons), nameof(AllarenIcons.Plus))]
        [UICommand]
        public void AddStage(ProcedureVM vm)
        {
            // The stage is added through the procedure logic. Refresh runs before the focus is set
            // because the focus reads the last entry of Stages.
            vm.Procedure.AddStage();
            vm.Refresh();
            // The new stage's page is the one shown.
            vm.FocusedStage = vm.Stages[vm.Stages.Count - 1];
        }

        [DisplayName("Usuń etap")]
        [UIIcon(typeof(AllarenIcons), nameof(AllarenIcons.Delete))]
        [UICommand]
        public void RemoveStage(ProcedureVM vm)
        {
            // There is nothing to remove when the model has no stages or no stage is focused.
            if (vm.Procedure.Model.Stages.Count == 0 || vm.FocusedStage == null)
                return;

            //core
            vm.Stages.Remove(vm.FocusedStage);
            //model
            vm.Procedure.Model.Stages.Remove(vm.FocusedStage.Model);
            // The stage is taken out of both the view-model list and the procedure model before
            // Refresh, so both of them lose it.
            vm.Refresh();
        }
    }
}
