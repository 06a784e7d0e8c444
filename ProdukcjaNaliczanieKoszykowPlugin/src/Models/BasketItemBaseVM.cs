/*
 * Abstract base for the cost items of a production basket: a subclass supplies the name, the
 * header and cost parameters it needs, and the value computation. Calculate stores the header in
 * KkwHeadInfo before it calls CalculateImp, so implementations read the header from that property
 * rather than from a parameter. Each item also carries a condition expression that returns bool
 * (true by default) and is edited through a view model built on first read.
 */
using System;
using System.ComponentModel;
using FenraNix.UI.Annotations;
using Zalledor.Data.DT.MRP;
using Zalledor.DynamicExpression;
using Zalledor.UI.DynamicExpression;
using Zalledor.UI.ViewModels;

namespace ProdukcjaNaliczanieKoszykowPlugin.Models
{
    /// <summary>
    /// A cost item of a production basket: it states what it needs of the KKW header, then gives
    /// its value from it. ConditionDEC is the item's condition expression, edited in
    /// ValueConditionVM.
    /// </summary>
    public abstract class BasketItemBaseVM : AllarenViewModelBase
    {
        private DynamicExpressionVM _valueConditionVM;

        public abstract string DefaultName { get; }

        public KKWHeadInfo KkwHeadInfo { get; set; }

        public DynamicExpressionContent ConditionDEC { get; set; }

        [UILayout(0, 0), DisplayName("Warunek")]
        public DynamicExpressionVM ValueConditionVM => _valueConditionVM ?? (_valueConditionVM = new DynamicExpressionVM(new ConditionDescriptor(ConditionDEC)));

        public KKWHeadInfoParamsIn PrepareKKWHeadInfoParams() => PrepareKKWHeadInfoParamsImp();

        /// <summary>
        /// The item's value for the KKW with that header.
        /// </summary>
        public decimal Calculate(KKWHeadInfo kkwHeadInfo)
        {
            // The header must be set before CalculateImp runs, because implementations read it
            // from this property.
            KkwHeadInfo = kkwHeadInfo;
            return CalculateImp();
        }

        public abstract decimal CalculateImp();
        public abstract KKWHeadInfoParamsIn PrepareKKWHeadInfoParamsImp();
        public abstract KkwCostParams PrepareKkwCostParam();

        public override string ToString() => DefaultName;

        private class ConditionDescriptor : IDynamicExpressionDescriptor
        {
            public ConditionDescriptor(DynamicExpressionContent content) => ExpressionContent = content;

            public DynamicExpressionContent ExpressionContent { get; }
            /// <summary>
            /// The descriptor offers no variables, references or functions, so the condition can
            /// use only the expression language itself.
            /// </summary>
            public DynamicExpressionVariable[] EnvironmentVariables => null;
            public DynamicExpressionVariable[] RunVariables => null;
            public Type[] References => null;
            public DynamicExpressionFunction[] Functions => null;
            /// <summary>
            /// The condition must yield a bool, and it counts as true when nothing is set.
            /// </summary>
            public Type ReturnType => typeof(bool);
            public string ReturnDescription => "Funkcja ma zwrócić true, gdy pozycja ma być naliczona.";
            public object ReturnDefaultValue => true;
            public string SettingLocation => "Produkcja -> Naliczanie koszyków";
        }
    }
}
