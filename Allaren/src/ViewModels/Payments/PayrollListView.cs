/*
 * Lists every cached payment as a read-only row and opens the calculation analysis of the focused
 * one. PaymentCalculator reads the analyses saved with the payment while it is constructed.
 * AnalysisCommand builds the all-analysis view from it and adds that view to the enclosing crumb
 * bar, or shows it as a dialog when there is none.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using Zalledor.UI;
using Zalledor.UI.Attributes;
using Allaren.DB.Entities;
using Allaren.Helpers;
using Allaren.Helpers.Common;
using Allaren.ViewModels.App;
using Allaren.ViewModels.Common;
using Allaren.ViewModels.Common.Controllers;

namespace Allaren.ViewModels.Payments
{
    /// <summary>The calculation of a payment: its analyses are the ones saved with it.</summary>
    public class PaymentCalculator : CalculatorBase<Payment>
    {
        public PaymentCalculator(Payment entity, CrumbBarViewModel crumbBarView = null)
            : base(entity, crumbBarView)
        {
            // Runs after the base constructor, so the analyses are set by the time the calculator
            // is returned to its caller.
            AnalysisItems = ReadAnalysis();
        }
    }

    public class PaymentItemView : ItemViewModel<Payment>
    {
        [UIListColumn(10)]
        [DisplayName("Lista płac")]
        public string Payroll => Entity.PayrollEntity?.Symbol;

        [UIListColumn(14)]
        [DisplayName("Rok")]
        public int? Year => Entity.PayrollEntity?.Year;

        [UIListColumn(18)]
        [DisplayName("Miesiąc")]
        public int? Month => Entity.PayrollEntity?.Month;

        [UIListColumn(22)]
        [DisplayName("Umowa")]
        public string Agreement => Entity.AgreementEntity?.Symbol;

        [UIListColumn(26)]
        [DisplayName("Pracownik")]
        public string Employee => $"{Entity.AgreementEntity?.EmployeeModelEntity?.Nazwisko} {Entity.AgreementEntity?.EmployeeModelEntity?.Imie}";
    }

    /// <summary>The payments of the payrolls; Analysis shows how a payment was calculated.</summary>
    public class PayrollListView : BaseViewModel
    {
        public PayrollListView(object parent)
        {
            // The cache is read once, when the view is built, so payments added later appear only
            // in a new view.
            Items = CacheHelper<Payment>.GetList().Select(i => new PaymentItemView { Entity = i }).ToList();
        }

        [UILayout(0, 0, RowSizeMode = SizeMode.Fill)]
        [UILabel(Show = false)]
        [UIList(FocusedItemProperty = nameof(FocusedItem), EnterCommand = nameof(AnalysisCommand), Editable = false, ReadOnly = true, ShowFind = true)]
        public List<PaymentItemView> Items { get; }

        [Browsable(false)]
        public PaymentItemView FocusedItem { get; set; }

        [UICommand(UICommandSection.Common, 10), AllarenUIIcon(nameof(AllarenIcons.Chart)), DisplayName("Analiza")]
        public void AnalysisCommand()
        {
            var crumbBar = GetParent<CrumbBarViewModel>();
            // Dereferences FocusedItem without a check. It relies on CanAnalysisCommand making the
            // command available only while a row is focused.
            var view = new PaymentCalculator(FocusedItem.Entity, crumbBar).GetAllAnalysisView();
            if (crumbBar != null)
                crumbBar.AddCrumbView(view);
            else
                AllarenUIManager.ShowViewDialog(view);
        }
        public IUICommandStatus CanAnalysisCommand() => FocusedItem != null ? UICommandStatus.Available : UICommandStatus.Unavailable;

        public override string ToString() => "Płace";
    }
}
