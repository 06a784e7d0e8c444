/*
 * Opens the personnel registers and defines three of them. Each menu command builds a new register
 * and hands it to Open, which adds it to the enclosing crumb bar or, with none, returns a result
 * that shows it as a window. The payroll register filters cached payment components by the
 * filter's employees and totals their calculated value. The work time and disability registers
 * delegate to PersonelReport subclasses that pick each employee's cached records, and all three
 * hide Delete.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using Allaren.DB.Entities;
using Allaren.Helpers;
using Allaren.Helpers.PersonelHelpers;
using Allaren.ViewModels.App;
using Allaren.ViewModels.Common.Controllers;
using Allaren.ViewModels.Common.Filters;
using Allaren.ViewModels.Reports.Personel.Disability;
using Allaren.ViewModels.Reports.WorkTime;

namespace Allaren.ViewModels.Reports
{
    /// <summary>The module's registers (Zestawienia).</summary>
    public class ReportsList : BaseViewModel
    {
        private IUICommandResult Open(BaseViewModel view)
        {
            var crumbBar = GetParent<CrumbBarViewModel>();
            if (crumbBar == null)
                return UICommand.ShowWindow(view);
            crumbBar.AddCrumbView(view);
            // Null is returned when the view went to the crumb bar; only the window case has a
            // result to hand back.
            return null;
        }

        [UICommand(UICommandSection.InPanel, 10), DisplayName("Rejestr wypłat")]
        public IUICommandResult PayrollRegister() => Open(new PayrollRegisterView());

        [UICommand(UICommandSection.InPanel, 20), DisplayName("Zmiany jednostki organizacyjnej")]
        public IUICommandResult DepartmentChange() => Open(new DepartmentChangeRegisterView());

        [UICommand(UICommandSection.InPanel, 30), DisplayName("Czas pracy - sumy")]
        public IUICommandResult WorkTimeSum() => Open(new WorkTimeSumRegisterView());

        [UICommand(UICommandSection.InPanel, 40), DisplayName("Niepełnosprawność")]
        public IUICommandResult Disability() => Open(new DisabilityRegisterView());

        public override string ToString() => "Zestawienia";
    }

    /// <summary>The payroll components paid, with their total.</summary>
    public class PayrollRegisterView : RegisterView<PersonelFilterView, FilterModel, PayrollRegisterItem, PaymentComponent>
    {
        public PayrollRegisterView() : base(false, null) { }

        protected override void SetItems(FilterModel filterModel)
        {
            // Ids are collected first so each component needs only a Contains check. The ?. chain
            // turns a missing payment, agreement or employee into a null id instead of an
            // exception.
            var employees = filterModel.GetEmployees().Select(i => i.Id).ToList();
            Items = CacheHelper<PaymentComponent>.GetList()
                .Where(i => employees.Contains(i.PaymentEntity?.AgreementEntity?.EmployeeId))
                .Select(i => new PayrollRegisterItem { Entity = i })
                .ToList();
            // Sum has no setter, so its change is raised by hand after Items is replaced. The old
            // value is always passed as 0m, whatever the previous total was.
            OnPropertyChanged(nameof(Sum), 0m, Sum);
        }

        [UILayout(2, 0)]
        [UINumeric(DecimalPlaces = 2)]
        [DisplayName("Razem")]
        public decimal Sum => Items.Sum(i => i.ValueCalc);

        public override IUICommandStatus CanDeleteCommand() => UICommandStatus.UnavailableHidden;
        public override string ToString() => "Rejestr wypłat";
    }

    public class WorkTimeSumReport : PersonelReport<WorkTimeSumItem, WorkTimeSumModel>
    {
        /// <summary>
        /// Matches records through their agreement's employee, scanning the whole cache again for
        /// each filtered employee.
        /// </summary>
        protected override List<WorkTimeSumModel> GetEmployeeDataModels(int? employeeId, FilterModel filterModel) =>
            CacheHelper<WorkTimeSumModel>.GetList().Where(i => i.AgreementEntity?.EmployeeId == employeeId).ToList();
    }

    public class WorkTimeSumRegisterView : RegisterView<PersonelFilterView, FilterModel, WorkTimeSumItem, WorkTimeSumModel>
    {
        public WorkTimeSumRegisterView() : base(false, null) { }
        protected override void SetItems(FilterModel filterModel) => Items = new WorkTimeSumReport().GetRegister(filterModel);
        public override IUICommandStatus CanDeleteCommand() => UICommandStatus.UnavailableHidden;
        public override string ToString() => "Czas pracy - sumy";
    }

    public class DisabilityReport : PersonelReport<DisabilityItemView, EmployeeDisability>
    {
        /// <summary>
        /// Unlike work time records, disability records carry the employee id directly.
        /// </summary>
        protected override List<EmployeeDisability> GetEmployeeDataModels(int? employeeId, FilterModel filterModel) =>
            CacheHelper<EmployeeDisability>.GetList().Where(i => i.EmployeeId == employeeId).ToList();
    }

    public class DisabilityRegisterView : RegisterView<PersonelFilterView, FilterModel, DisabilityItemView, EmployeeDisability>
    {
        public DisabilityRegisterView() : base(false, null) { }
        protected override void SetItems(FilterModel filterModel) => Items = new DisabilityReport().GetRegister(filterModel);
        public override IUICommandStatus CanDeleteCommand() => UICommandStatus.UnavailableHidden;
        public override string ToString() => "Niepełnosprawność";
    }
}
