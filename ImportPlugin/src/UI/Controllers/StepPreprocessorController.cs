/*
 * Applies the preprocessor dialog of one API field. OnApply stores the dialog's model in the
 * parent step's preprocessor map under the field name, then copies the active flag onto the
 * focused field row. OK stays available, while Apply and Cancel are hidden.
 */
using Zalledor.UI.Controllers;
using ImportPlugin.Enums;
using ImportPlugin.UI.ViewModels.ProcedureDesigner;
using System.Linq;
using FenraNix.UI;

namespace ImportPlugin.UI.Controllers
{
    public class StepPreprocessorController : AllarenController<StepPreprocessorVM>
    {
        //=== Styling ===

        protected override bool HasApplyButton => false;

        protected override bool HasCancelButton => false;


        //=== Events ===

        protected override void OnApply(StepPreprocessorVM vm)
        {
            if (vm.Parent?.Model?.PreprocesorMap == null)
                vm.Parent.Model.PreprocesorMap = new System.Collections.Generic.Dictionary<string, Models.StepPreprocessorModel>();
            // An existing entry for the field is removed before Add, because Dictionary.Add throws
            // on a duplicate key.
            if (vm.Parent?.Model?.PreprocesorMap?.FirstOrDefault(x => x.Key.Equals(vm.ApiFieldName)) != null)
                vm.Parent.Model.PreprocesorMap.Remove(vm.ApiFieldName);
            vm.Parent.Model.PreprocesorMap.Add(vm.ApiFieldName, vm.Model);

            vm.Parent.FocusedApiField.IsPreprocessorActive = vm.IsActive;
        }
    }
}
