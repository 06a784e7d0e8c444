/*
 * Handles the step commands on a stage page of the procedure designer. Adding and editing both
 * open a modal StepVM window: adding starts with no step, and editing uses a Step built from the
 * focused step's model. Deleting removes the focused step through the stage logic and then
 * refreshes the whole procedure.
 */
using Zalledor.UI;
using Zalledor.UI.Controllers;
using ImportPlugin.Logic;
using ImportPlugin.UI.ViewModels.ProcedureDesigner;
using System;
using System.ComponentModel;
using System.Linq;
using FenraNix.UI;
using FenraNix.UI.Annotations;

namespace ImportPlugin.UI.Controllers
{
    public class StageController : AllarenController<StageVM>
    {
        //=== Styling ===

        protected override bool HasApplyButton => false;

        protected override bool HasCancelButton => false;

        protected override bool HasOkButton => false;


        //=== Steps ===

        [DisplayName("Dodaj krok")]
        [UIIcon(typeof(AllarenIcons), nameof(AllarenIcons.Plus))]
        [UICommand]
        public void AddStep(StageVM vm)
        {
            if (vm == null)
                return;

            // A controller must be chosen first, because StepVM lists the API methods of the
            // stage's controller URL. The user sees the thrown message.
            if (string.IsNullOrEmpty(vm.ControllerUrl))
                throw new Exception("Wybierz kontroler!");

            var vdw = AllarenUIManager.CreateDynamicWindow(new StepVM(vm));
            vdw.ShowDialog();
        }

        [DisplayName("Usuń krok")]
        [UIIcon(typeof(AllarenIcons), nameof(AllarenIcons.Delete))]
        [UICommand]
        public void DeleteStep(StageVM vm)
        {
            if (vm == null)
                return;

            // The step is removed by its StepGuid. The procedure is then refreshed so that its
            // stage view models are rebuilt.
            vm.Stage.RemoveStep(vm.StepFocused.Model.StepGuid);
            vm.Procedure.Refresh();

            // The stage is looked up again in the refreshed procedure by StageGuid. When it has no
            // steps left, this page's output field name is cleared.
            var stage = vm.Procedure.Stages.FirstOrDefault(x => x.Model.StageGuid.Equals(vm.Model.StageGuid));
            if (stage.StepVMs.Count == 0)
                vm.OutputFieldName = null;
        }

        [DisplayName("Edytuj krok")]
        [UICommand(nameof(StageVM.StepVMs), UICommandSection.Header)]
        [UIIcon(typeof(AllarenIcons), nameof(AllarenIcons.Edit))]
        public void EditStep(StageVM vm)
        {
            if (vm == null)
                return;

            if (vm.StepFocused?.Model == null)
                return;

            // The edit window works on a Step built from the focused step's model, and the edit
            // constructor of StepVM reloads that step's field mappings.
            var step = new Step(vm.StepFocused.Model);
            var vdw = AllarenUIManager.CreateDynamicWindow(new StepVM(vm, step));
            vdw.ShowDialog();
        }
    }
}
