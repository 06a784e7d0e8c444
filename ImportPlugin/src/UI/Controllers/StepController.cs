/*
 * Applies the step editor dialog: the non-empty field-to-column rows become the step's column map,
 * then a new step is added to its stage, or an edited step whose method changed replaces the old
 * one, and the procedure tree refreshes. A context command opens a preprocessor dialog for the
 * focused API field.
 */
using Zalledor.UI;
using Zalledor.UI.Controllers;
using ImportPlugin.Logic;
using ImportPlugin.Logic.Proprocessor;
using ImportPlugin.Models;
using ImportPlugin.UI.ViewModels;
using ImportPlugin.UI.ViewModels.ProcedureDesigner;
using System.Linq;
using System.ComponentModel;
using FenraNix.UI.Annotations;
using FenraNix.UI;

namespace ImportPlugin.UI.Controllers
{
    public class StepController : AllarenController<StepVM>
    {
        protected override bool HasApplyButton => false;

        protected override bool HasCancelButton => false;
        protected override void OnApply(StepVM vm)
        {
            if (vm == null)
                return;

            //====PreValid====
            if (string.IsNullOrEmpty(vm.MethodUrl))
                return;

            //====Default====
            vm.Model.ColumnNamesMap = vm.ApiFieldsMap.Where(x => !string.IsNullOrEmpty(x.FieldColumnName)).ToDictionary(x => x.ApiFieldName, y => y.FieldColumnName);

            // A new step is always added; an edited step that keeps its method is not added again.
            bool isToSave = !vm.isEditingMode;
            // Choosing another method in edit mode makes a new step guid, so the old step is
            // removed and the new one added.
            if (vm.isEditingMode && !string.IsNullOrEmpty(vm.OryginalGuid) && vm.OryginalGuid != vm.Model.StepGuid) 
            {
                vm.ParentStage.Stage.RemoveStep(vm.OryginalGuid);
                isToSave = true;
            }
            // vm.Stage is the parent stage's Stage, so the removal and the add act on the same
            // stage.
            if (isToSave)
                vm.Stage.AddStep(vm.Model);
            // Refresh shows the changed step in the procedure tree.
            vm.ParentStage.Procedure.Refresh();
        }

        //=== Commands ===

        [UICommand(nameof(StepVM.ApiFieldsMap), UICommandSection.ContextMenu)]
        [UIIcon(AllarenAwesomeIcons.Magic)]
        [DisplayName("Przetwarzanie wstępne")]
        public void GetPreprocessor(StepVM vm)
        {
            // With no focused row there is no field to preprocess.
            if (vm.FocusedApiField == null)
                return;

            var vdw = AllarenUIManager.CreateDynamicWindow(new StepPreprocessorVM(vm, vm.FocusedApiField.ApiFieldName));
            vdw.ShowDialog();
        }
    }
}
