/*
 * Wraps a list of AnalysisModel lines into rows for a read-only dialog and totals them.
 * AnalysisListView builds one TItem per model, so the caller picks the row shape through TItem:
 * plain, or with calculated and nominal columns. Sum is recomputed from Items on each read, and
 * the caption comes from ToString.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using Allaren.DB;
using Allaren.Helpers.Common;
using Allaren.Helpers.PaymentHelpers;
using Allaren.ViewModels.Common;
using Allaren.ViewModels.Common.Controllers;

namespace Allaren.ViewModels.Payments.AnalysisViewModels
{
    /// <summary>A line of an analysis.</summary>
    public class AnalysisItemView<TEntity> : ItemViewModel<AnalysisModel> where TEntity : BaseEntity
    {
        [UIListColumn(10)]
        [DisplayName("Lp")]
        public int? Lp => Entity.Lp;

        [UIListColumn(20, AutoSize = true)]
        [DisplayName("Nazwa")]
        public string Name => Entity.Name;

        [UIListColumn(30, AutoSize = true)]
        [DisplayName("Opis")]
        public string Desc => Entity.Desc;

        [UIListColumn(40)]
        [UINumeric(DecimalPlaces = 2)]
        [DisplayName("Wartość")]
        public decimal Value => Entity.Value;
    }

    /// <summary>A line of the analysis of a payroll component: its calculated and nominal values too.</summary>
    public class AnalysisItemComponentView<TEntity> : AnalysisItemView<TEntity> where TEntity : BaseEntity
    {
        /// <summary>
        /// Orders 50 and 60 put these two columns after the four inherited ones, which are at 10 to
        /// 40.
        /// </summary>
        [UIListColumn(50)]
        [UINumeric(DecimalPlaces = 2)]
        [DisplayName("Wartość wyliczona")]
        public decimal ValueCalc => Entity.ValueCalc;

        [UIListColumn(60)]
        [UINumeric(DecimalPlaces = 2)]
        [DisplayName("Wartość nominalna")]
        public decimal ValueNominal => Entity.ValueNominal;
    }

    /// <summary>One analysis of a calculation: its lines and their total.</summary>
    [UIWindow(UIWindowType.Dialog)]
    [UIWindowLayout(MinWidth = 800, MinHeight = 400)]
    public class AnalysisListView<TItem, TEntity> : BaseViewModel
        where TItem : AnalysisItemView<TEntity>, new()
        where TEntity : BaseEntity
    {
        private readonly CalculatorBase<TEntity> _calculator;

        public AnalysisListView(List<AnalysisModel> list, CalculatorBase<TEntity> calculator)
        {
            _calculator = calculator;
            // ToList builds the rows once, so later changes to the list passed in do not show
            // here.
            Items = list.Select(i => new TItem { Entity = i }).ToList();
        }

        [Browsable(false)]
        public string Type { get; set; }
        [Browsable(false)]
        public string Name { get; set; }

        [UIListColumn(10, AutoSize = true)]
        [DisplayName("Analiza")]
        public string Caption => ToString();

        [UIListColumn(20)]
        [UILayout(0, 0)]
        [UINumeric(DecimalPlaces = 2)]
        [DisplayName("Suma")]
        public decimal Sum => Items.Sum(i => i.Value);

        [UILayout(1, 0, RowSizeMode = SizeMode.Fill)]
        [UILabel(Show = false)]
        [UIList(Editable = false, ReadOnly = true)]
        public List<TItem> Items { get; }

        public override string ToString()
        {
            // Tries an exact key in the calculator types first. Failing that, it takes the first
            // payroll component code whose value starts Type, so Type "AB12" would match a code
            // "AB". The null check keeps StartsWith off a null Type.
            var type = DictHelper<string>.GetDictModel(CalculatorDictHelper.Types, Type)
                ?? PayrollDictHelper.Instance.PC_ComponentCode.DictList.FirstOrDefault(i => Type != null && Type.StartsWith(i.Value));
            // Name is preferred to the dictionary text, which is preferred to the raw Type. If all
            // three are null, the result is null.
            return Name ?? type?.Display ?? Type;
        }
    }
}
