/*
 * Shows a StepModel as a tree list row with its number, name and full method URL, each null when
 * the model is missing.
 */
using ImportPlugin.Models;
using System;
using System.ComponentModel;
using System.Linq;
using FenraNix.UI.Annotations;

namespace ImportPlugin.UI.ViewModels.ProcedureDesigner
{
    public class StepRowModel : FenraNix.UI.Components.TreeRelationModelBase
    {
        public StepModel Model { get; set; }

        [UIListColumn((short)0)]
        [DisplayName(@"Lp")]
        public int? Number => Model?.Number;

        /// <summary>
        /// The name is the text after the last '/', so "api/orders/import" shows "import".
        /// </summary>
        [UIListColumn((short)1)]
        [DisplayName(@"Nazwa")]
        public string Name => string.IsNullOrEmpty(Model?.MethodUrl) ? null : Model.MethodUrl.Split('/').Last();

        [UIListColumn((short)2)]
        [DisplayName(@"URL")]
        public string MethodUrl => Model?.MethodUrl;
    }
}
