/*
 * Acts as the view model for a stage's add or edit step dialog. The user picks an API method of
 * the stage's controller, and the view model lists that method's input fields with their mapped
 * column names and preprocessor flags. Choosing a different method replaces Step with one built
 * from the method URL and rebuilds the field rows through Refresh. The edit constructor sets
 * MethodUrl to the loaded step's own method, so that step and its saved mappings are kept.
 */
using Zalledor.UI;
using Zalledor.UI.DynamicExpression;
using Zalledor.UI.ViewModels;
using ImportPlugin.DynamicExpressions;
using ImportPlugin.Helpers;
using ImportPlugin.Logic;
using ImportPlugin.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.UI.Drawing;

namespace ImportPlugin.UI.ViewModels.ProcedureDesigner
{
    [UIController(typeof(ImportPlugin.UI.Controllers.StepController))]
    [UIWindowLayout(Height = 300, Width = 400)]
    public class StepVM : AllarenViewModelWithSettings
    {
        //=======Props==========

        private string _methodUrl;

        //=======Model==========

        internal bool isEditingMode;
        /// <summary>
        /// Model follows Step, so replacing Step in the MethodUrl setter also replaces the model
        /// used by IsActive and its script.
        /// </summary>
        internal StepModel Model => Step?.Model;
        internal Step Step { get; set; }
        /// <summary>
        /// This is the GUID of the step that a newly chosen method replaced, or an empty string
        /// when there was no earlier step.
        /// </summary>
        internal string OryginalGuid { get; private set; }

        //=======VM=============

        public Dictionary<string, string> ApiMethodsUrl { get; private set; }
        /// <summary>
        /// This is the stage logic of the parent stage view model. Both constructors read its
        /// controller URL to list the API methods.
        /// </summary>
        public Stage Stage => ParentStage?.Stage;

        //=======UIProps========

        [UIGroup]
        public string MainGroup { get => "Metoda API"; }

        [UILayout(0, 0)]
        [UIGroup(nameof(MainGroup))]
        [DisplayName("Włączony")]
        public bool IsActive
        {
            // A new step has no model until its method is chosen.
            get => Model?.IsActive == true;
            set => Model.IsActive = value;
        }

        [UICommand(nameof(IsActive), UICommandSection.Header, IconMethod = nameof(IncotermsTypeScriptIcon))]
        [DisplayName("")]
        [Browsable(false)]
        public void IsActiveScript()
        {
            // Only a dialog result of true stores the edited activity expression.
            using (var vm = new DynamicExpressionVM(new RowExecuteDE(Model.IsActiveDynamicExpression)))
                if (AllarenUIManager.ShowViewDialog(vm) == true)
                    Model.IsActiveDynamicExpression = vm.GetExpressionContent();
        }

        public object IncotermsTypeScriptIcon() => Model.IsActiveDynamicExpression?.Enable == true ? AllarenIcons.AlgorithmEdit : AllarenIcons.Algorithm;

        [UILayout(1, 0, ColumnSpan = 2)]
        [UIGroup(nameof(MainGroup))]
        [DisplayName("Metoda")]
        [UIDictionary(nameof(ApiMethodsUrl), nameof(KeyValuePair<string, string>.Key),
            nameof(KeyValuePair<string, string>.Value))]
        public string MethodUrl
        {
            get => _methodUrl;
            set
            {
                _methodUrl = value;
                // Only a different method builds a new Step; setting the same URL during edit
                // start keeps the loaded step and its mappings. A cleared (null) method keeps the
                // step too; Apply saves no step without a method.
                if (_methodUrl?.Equals(Step?.Model?.MethodUrl) == false) //nie generuj PropertyModels UI gdy metoda nie jest ustawiona (init edycji)
                {
                    // For example, while editing a step with GUID g, choosing another method
                    // records g here before Step is rebuilt from the new URL.
                    OryginalGuid = Step?.Model?.StepGuid ?? "";
                    Step = new Step(_methodUrl);
                    // Refresh rebuilds the field rows for the new method and raises change
                    // notifications for all properties.
                    Refresh();
                }
            }
        }

        [UILayout(2, 0)]
        [UIGroup(nameof(MainGroup))]
        [UILabel(Show = false)]
        public string Description { get => "Pola wypełniane na podstawie poprzedzających etapów oznacz jako #E{numer etapu}"; }
        public UIColor DescriptionColor { get => UIColors.Warning; }

        /// <summary>
        /// This is true only once a Step with a model exists.
        /// </summary>
        public bool OryginalPropertyCanWrite => Model != null;

        [UIList(ShowMenu = false, ShowFind = true, FocusedItemProperty = nameof(FocusedApiField))]
        public List<StepFieldMapRow> ApiFieldsMap { get; private set; }
        public StepFieldMapRow FocusedApiField { get; set; }

        public StageVM ParentStage { get; }

        //=======Fun/Meth=======

        private void Refresh() //edycja form kiedy zmieni się MethodUrl
        {
            // The chosen method's leaf input properties become rows, with required fields first
            // and then the rest by API field name. For example, fields b (required), a and c give
            // the order b, a, c.
            var propModels = Step?.GetAllInputLeafs();
            // With no input leafs the field list is empty.
            if (propModels?.Length > 0)
            {
                ApiFieldsMap = (propModels?
                    .Select(x => new StepFieldMapRow(x, false))
                    .OrderByDescending(c => c.IsReqired)
                    .ThenBy(n => n.ApiFieldName)).ToList();
            }
            else
                ApiFieldsMap = new List<StepFieldMapRow>();

            // Saved column mappings are copied onto the rows whose API field name matches a map
            // key. Keys without a row are skipped.
            if (Step?.Model?.ColumnNamesMap != null)
            {
                foreach (var field in Step?.Model?.ColumnNamesMap)
                {
                    var mapRow = ApiFieldsMap.Find(x => x.ApiFieldName.Equals(field.Key));
                    if (mapRow != null)
                        ApiFieldsMap.FirstOrDefault(x => x.Equals(mapRow)).FieldColumnName = field.Value;
                }
            }

            if (Step?.Model?.PreprocesorMap != null)
            {
                // Only active preprocessors mark their row. An inactive entry leaves the row's
                // flag as it was created.
                foreach (var preproc in Step.Model.PreprocesorMap)
                {
                    if (!preproc.Value.IsActive)
                        continue;

                    var mapRow = ApiFieldsMap.FirstOrDefault(x => x.ApiFieldName.Equals(preproc.Key));
                    if (mapRow != null)
                        mapRow.IsPreprocessorActive = true;
                }
            }
            // The view reads the new method's fields again.
            CallAllPropertyChanged();
        }

        public override string ToString() => "Krok " + MethodUrl;

        //=======ctor===========

        public StepVM(StageVM stageVM)
        {
            ParentStage = stageVM;

            // Duplicate URLs are dropped before ToDictionary, which would otherwise throw on a
            // repeated key. Each URL serves as both key and shown value.
            ApiMethodsUrl = ApiHelper.GetControllerActionsUrls(Stage.Model.ControllerUrl).Distinct().ToDictionary(x => x, y => y); //api metody po url

            // With no Step yet, Refresh produces an empty field list.
            Refresh();
        }

        public StepVM(StageVM stageVM, Step step)
        {
            ParentStage = stageVM;
            Step = step;
            // Step is assigned before MethodUrl, so the setter sees the same URL, keeps the loaded
            // step and skips its own Refresh.
            MethodUrl = Step.Model.MethodUrl;
            isEditingMode = true;

            ApiMethodsUrl = ApiHelper.GetControllerActionsUrls(Stage.Model.ControllerUrl).Distinct().ToDictionary(x => x, y => y); //api metody po url

            // Refresh is called explicitly here because the setter skipped it for the unchanged
            // method.
            Refresh(); //pola dla poprzednio ustawionych metod
        }
    }
}
