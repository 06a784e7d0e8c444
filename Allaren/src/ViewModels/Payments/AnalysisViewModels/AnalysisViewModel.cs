/*
 * Builds the tree of analysis lists shown in the Analiza window from a dictionary of analysis
 * results keyed by type. Each key becomes one AnalysisListView that shares the same calculator and
 * has its Type set to the key. The row view type is chosen per key from the payroll component code
 * dictionary. A null dictionary leaves MenuItems empty.
 */
using System.Collections.Generic;
using System.Linq;
using Zalledor.UI.Attributes;
using FenraNix.UI.Annotations;
using Allaren.DB;
using Allaren.DB.Entities;
using Allaren.Helpers;
using Allaren.Helpers.Common;
using Allaren.Helpers.PaymentHelpers;
using Allaren.ViewModels.Common.Controllers;

namespace Allaren.ViewModels.Payments.AnalysisViewModels
{
    [UIController]
    [UIWindowLayout(MinWidth = 980, MinHeight = 400)]
    public class AnalysisViewModel<TEntity> : BaseViewModel
        where TEntity : BaseEntity
    {
        public AnalysisViewModel(Dictionary<string, List<AnalysisModel>> dict, CalculatorBase<TEntity> calculator)
        {
            MenuItems = new List<FenraNix.UI.Components.TreeRelationModelBase>();

            if (dict != null)
            {
                foreach (var type in dict.Keys)
                {
                    if (dict.TryGetValue(type, out var analysisList))
                    {
                        // Looks up the calculator type entry for the key; when none is found,
                        // analysisType is null and the check below compares against a null Value.
                        var analysisType = DictHelper<string>.GetDictModel(CalculatorDictHelper.Types, type);

                        // Types whose dictionary Value is also a PC_ComponentCode value get
                        // AnalysisItemComponentView rows; all other types get AnalysisItemView
                        // rows.
                        if (PayrollDictHelper.Instance.PC_ComponentCode.DictList.Where(i => i.Value == analysisType?.Value).Any())
                            MenuItems.Add(new AnalysisListView<AnalysisItemComponentView<TEntity>, TEntity>(analysisList, calculator) { Type = type });
                        else
                            MenuItems.Add(new AnalysisListView<AnalysisItemView<TEntity>, TEntity>(analysisList, calculator) { Type = type });

                    }
                }
            }
        }

        [UIList(ViewType = UIListViewType.Tree, ShowFind = true, ShowMenu = false, Editable = false, ReadOnly = true)]
        public IList<FenraNix.UI.Components.TreeRelationModelBase> MenuItems { get; }

        public override string ToString()
        {
            return "Analiza";
        }

    }
}
