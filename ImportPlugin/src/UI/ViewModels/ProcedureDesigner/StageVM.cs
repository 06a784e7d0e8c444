/*
 * Edits one stage of a procedure: whether it is active, its API controller, its output field, and
 * its ordered list of step rows. The stage model holds the data, and a Stage logic object is built
 * from it and the owning procedure's logic. Refresh ties these together: it writes the current row
 * order back into step numbers, refreshes the Stage, then rebuilds the output field choices and
 * the step rows from the model.
 */
using Zalledor;
using Zalledor.UI;
using Zalledor.UI.DynamicExpression;
using Zalledor.UI.ViewModels;
using ImportPlugin.DynamicExpressions;
using ImportPlugin.Helpers;
using ImportPlugin.Logic;
using ImportPlugin.Models;
using ImportPlugin.Models.Properties;
using ImportPlugin.UI.Controllers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.UI.Drawing;

namespace ImportPlugin.UI.ViewModels.ProcedureDesigner
{
    [UIController(typeof(StageController))]
    public class StageVM : AllarenViewModelWithSettings
    {
        public StageModel Model { get; }
        public Stage Stage
        {
            get
            {
                // The Stage is built on first use and cached in _stage, so every later access
                // reuses the same object.
                if (_stage == null)
                    _stage = new Stage(Model, Procedure.Procedure);
                return _stage;
            }
        }
        public ProcedureVM Procedure { get; }
        public Dictionary<string, string> OutputFieldDict { get; private set; }
        public Dictionary<string, string> ControllersUrls { get; }

        [UILayout(0, 0), DisplayName("Włączony")]
        public bool IsActive
        {
            get => Model.IsActive;
            set => Model.IsActive = value;
        }

        [DisplayName(""), UICommand(nameof(IsActive), UICommandSection.CommandBar, 44, IconMethod = nameof(IncotermsTypeScriptIcon)), Browsable(false)]
        public void IsActiveScript()
        {
            // The new expression is kept only when the dialog returns true; a cancel or a null
            // result leaves the old one in place.
            using (var expEdit = new DynamicExpressionVM(new RowExecuteDE(Model.IsActiveDynamicExpression, null)))
                if (AllarenUIManager.ShowViewDialog(expEdit) == true)
                    Model.IsActiveDynamicExpression = expEdit.GetExpressionContent();
        }
        public object IncotermsTypeScriptIcon()
        {
            // A null expression or a disabled one shows the plain icon; only an enabled expression
            // shows the edit icon.
            return Model.IsActiveDynamicExpression?.Enable == true ? AllarenIcons.AlgorithmEdit : AllarenIcons.Algorithm;
        }

        [UILayout(1, 0, ColumnSpan = 2), DisplayName("Kontroler API"), UIDictionary(nameof(ControllersUrls), ValueMember = "Key", DisplayMember = "Value")]
        public string ControllerUrl
        {
            get => Model.ControllerUrl;
            set => Model.ControllerUrl = value;
        }
        /// <summary>
        /// The controller is locked once steps exist, since those steps were set up against it.
        /// </summary>
        public bool ControllerUrlCanWrite => StepVMs.Count == 0;

        [UILayout(2, 0), DisplayName("Pole wynikowe"), UIDictionary(nameof(OutputFieldDict))]
        public string OutputFieldName
        {
            get => Model.OutputFieldPath;
            set => Model.OutputFieldPath = value;
        }
        /// <summary>
        /// An output field can only be chosen once some step supplies return fields.
        /// </summary>
        public bool OutputFieldNameCanWrite => StepVMs.Count > 0;


        [UIList(AddCommand = "AddStep", DeleteCommand = "DeleteStep", EnterCommand = "EditStep", FocusedItemProperty = nameof(StepFocused), ShowMenu = true, Editable = true, AllowSorting = false)]
        public IList<StepRowModel> StepVMs { get; set; } = new List<StepRowModel>();
        public StepRowModel StepFocused { get; set; }

        private Stage _stage;

        public StageVM(StageModel model, ProcedureVM procedure)
        {
            Model = model;
            Procedure = procedure;
            // Each URL is both key and display text; a URL listed twice would make ToDictionary
            // throw.
            ControllersUrls = ApiHelper
                .GetControllersUrls()
                .ToDictionary(x => x, y => y);

            // At construction StepVMs is still empty, so renumbering does nothing and Refresh just
            // loads the rows from the model.
            Refresh();
        }

        [DisplayName("Odśwież"), UICommand(nameof(ControllerUrl), UICommandSection.CommandBar, 81), UIIcon(typeof(AllarenIcons), nameof(AllarenIcons.Refresh))]
        public void Refresh()
        {
            // Renumbering must come before the rows are cleared, since it reads their current
            // order. The numbers it writes decide the OrderBy below; e.g. a row moved from third
            // to first gets Number 1 and stays first after the rebuild.
            StageModelRenumerate();
            Stage.Refresh();

            var numberOfSteps = Stage.Steps.Count;

            // Only return fields with the same path and type in every step are offered; with no
            // steps the list is empty.
            OutputFieldDict = Stage.Steps.SelectMany(x => x.GetAllReturnLeafs())
                .GroupBy(x => new { x.Path, x.PropertyType })
                .Where(x => x.Count() == numberOfSteps)
                .SelectMany(x => x)
                .DistinctBy(x => x.Name)
                .ToDictionary(x => x.Name, y => y.Path);

            StepVMs.Clear();
            // A null step collection leaves the list empty instead of failing.
            if (Model.Steps != null)
            {
                var steps = Model.Steps
                                .OrderBy(x => x.Number)
                                .ToList();
                foreach(var step in steps)
                {
                    StepRowModel row = new StepRowModel();
                    row.Model = step;
                    StepVMs.Add(row);
                }
            }
        }

        private void StageModelRenumerate()
        {
            // Step numbers are 1-based and follow row order, because row sorting is turned off in
            // the list.
            for (int i = 0; i < StepVMs.Count; i++)
            {
                var vm = StepVMs[i];
                // A row whose step is not found in the Stage is skipped, but it still takes up a
                // position, so the rows after it keep their numbers.
                var step = Stage.GetStep(vm.Model.StepGuid);
                if (step != null)
                    step.Model.Number = i + 1;
            }
        }

        /// <summary>
        /// A null model or an empty name falls back to the generic label "Etap".
        /// </summary>
        public override string ToString() => String.IsNullOrEmpty(Model?.Name) ? "Etap" : Model.Name;

    }
}
