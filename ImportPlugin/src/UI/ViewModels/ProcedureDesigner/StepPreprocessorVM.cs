/*
 * Acts as the view model for the preprocessor dialog of one API field in a step. It edits a
 * StepPreprocessorModel taken from the parent step's preprocessor map, or a new one when the field
 * has none. The properties pass straight through to that model. The CanWrite properties enable
 * Mode only while the preprocessor is active, and each value field only while it is active and its
 * own mode is selected. Changes reach the parent step only when the controller's OnApply puts the
 * model back into the map.
 */
using Zalledor.DynamicExpression;
using Zalledor.UI;
using Zalledor.UI.DynamicExpression;
using ImportPlugin.DynamicExpressions;
using ImportPlugin.Enums;
using ImportPlugin.Models;
using System;
using System.ComponentModel;
using System.Linq;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.UI.Drawing;

namespace ImportPlugin.UI.ViewModels.ProcedureDesigner
{
    [UIController(typeof(ImportPlugin.UI.Controllers.StepPreprocessorController))]
    [UIWindowLayout(Height = 400, Width = 600)]
    public class StepPreprocessorVM
    {
        public StepVM Parent { get; }
        public StepPreprocessorModel Model { get; }

        public string ApiFieldName { get; }

        [UILayout(0, 0)]
        [DisplayName("Aktywne")]
        public bool IsActive
        {
            get => Model.IsActive;
            set => Model.IsActive = value;
        }

        [UILayout(0, 1)]
        [DisplayName("Tryb")]
        public ePreprocesorMode Mode
        {
            get => Model.Mode;
            set => Model.Mode = value;
        }

        public bool ModeCanWrite => IsActive;

        [UILayout(1, 0, ColumnSpan = 2)]
        [DisplayName("Wartość stała")]
        public string ConstansValue
        {
            get => Model.ConstansValue;
            set => Model.ConstansValue = value;
        }

        /// <summary>
        /// For example, with IsActive true and Mode set to SqlQuery, ConstansValue is read-only and
        /// SqlQuery is writable. With IsActive false, both are read-only.
        /// </summary>
        public bool ConstansValueCanWrite => CanWrite(ePreprocesorMode.ConstansValue);

        [UICommand(nameof(ConstansValue), UICommandSection.Header, IconMethod = nameof(IncotermsTypeScriptIcon))]
        [DisplayName("")]
        [Browsable(false)]
        public void RowValueScript()
        {
            // The script editor works on a wrapper around the current expression. Only a dialog
            // result of true stores the edited content, so cancelling keeps the old expression.
            using (var vm = new DynamicExpressionVM(new RowValuesDE(Model.DynamicExpression)))
                if (AllarenUIManager.ShowViewDialog(vm) == true)
                    Model.DynamicExpression = vm.GetExpressionContent();
        }

        /// <summary>
        /// The icon shows whether the model's script expression is enabled.
        /// </summary>
        public object IncotermsTypeScriptIcon() => Model.DynamicExpression?.Enable == true ? AllarenIcons.AlgorithmEdit : AllarenIcons.Algorithm;

        [UILayout(2, 0, ColumnSpan = 2)]
        [DisplayName("Zapytanie SQL (Select)")]
        [UIString(UIStringType.Memo, MinimumLineCount = 20)]
        public string SqlQuery
        {
            get => Model.SqlQuery;
            set => Model.SqlQuery = value;
        }

        public bool SqlQueryCanWrite => CanWrite(ePreprocesorMode.SqlQuery);

        private bool CanWrite(ePreprocesorMode mode)
            => Mode == mode && IsActive;

        public override string ToString() => $"Allaren Preprocesor";


        //===============================================================================


        public StepPreprocessorVM(StepVM parent, string apiFieldName)
        {
            Parent = parent;
            ApiFieldName = apiFieldName;

            // When no key matches, FirstOrDefault on the dictionary yields a default pair whose
            // Value is null. Model is therefore null in that case, and also when the parent or the
            // map is missing.
            Model = parent?.Model?.PreprocesorMap?.FirstOrDefault(x => x.Key.Equals(ApiFieldName)).Value;

            if (Model == null)
                Model = new StepPreprocessorModel();
        }
    }
}
