/*
 * Generic parts of the report registers: a row bound to an entity and its employee, a report that
 * builds rows per filtered employee, and a window with the filter above the rows. RefreshCommand
 * updates the session data first and then lets the concrete register rebuild Items from the
 * filter's model. Items is assigned through SetValue, so the list shown is replaced.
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
using Allaren.ViewModels.Common;
using Allaren.ViewModels.Common.Controllers;
using Allaren.ViewModels.Common.Filters;

namespace Allaren.ViewModels.Reports
{
    /// <summary>A row of a report: the entity and the employee it belongs to.</summary>
    public class ReportItemView<TEntity> : ItemViewModel<TEntity>
    {
        /// <summary>
        /// Hidden from both the property grid and the list columns; derived columns such as the
        /// name columns below read it.
        /// </summary>
        [Browsable(false)]
        [UIBrowsable(false)]
        public EmployeeModel EmployeeModel { get; set; }

        /// <summary>Fills what the row shows beyond its entity, once it has both.</summary>
        internal virtual void SetItemView() { }
    }

    /// <summary>A report row led by the employee's name.</summary>
    public class PersonelItemView<TEntity> : ReportItemView<TEntity>
    {
        [UIListColumn(4)]
        [DisplayName("Nazwisko")]
        public string LastName => EmployeeModel?.Nazwisko;

        [UIListColumn(8)]
        [DisplayName("Imię")]
        public string FirstName => EmployeeModel?.Imie;
    }

    /// <summary>A report over employees: the rows of each employee the filter covers.</summary>
    public abstract class PersonelReport<TItem, TEntity> where TItem : ReportItemView<TEntity>, new()
    {
        public List<TItem> GetRegister(FilterModel filterModel)
        {
            var result = new List<TItem>();
            // Rows keep the filter's employee order and stay grouped by employee. An employee with
            // no data adds no rows, and no employees give an empty list.
            foreach (var employee in filterModel.GetEmployees())
            {
                foreach (var entity in GetEmployeeDataModels(employee.Id, filterModel))
                {
                    var item = new TItem { Entity = entity, EmployeeModel = employee };
                    item.SetItemView();
                    result.Add(item);
                }
            }
            return result;
        }

        protected abstract List<TEntity> GetEmployeeDataModels(int? employeeId, FilterModel filterModel);
    }

    /// <summary>
    /// A register: the filter above, the rows below; Refresh reads them again.
    /// </summary>
    [UIWindow(UIWindowType.Window)]
    [UIWindowLayout(MinWidth = 900, MinHeight = 500)]
    public abstract class RegisterView<TFilterView, TFilterModel, TItem, TEntity> : BaseViewModel
        where TFilterView : FilterView<TFilterModel>, new()
        where TFilterModel : new()
    {
        /// <summary>
        /// Starts empty, so Items and any total over it can be read before the first refresh.
        /// </summary>
        private List<TItem> _items = new List<TItem>();

        protected RegisterView(bool headerCheckedFilter, object headerSelectedKeyFilter)
        {
            HeaderCheckedFilter = headerCheckedFilter;
            HeaderSelectedKeyFilter = headerSelectedKeyFilter;
        }

        [Browsable(false)]
        public bool HeaderCheckedFilter { get; }
        [Browsable(false)]
        public object HeaderSelectedKeyFilter { get; }

        [UILayout(0, 0)]
        [UILabel(Show = false)]
        public TFilterView Filter { get; } = new TFilterView();

        [UILayout(1, 0, RowSizeMode = SizeMode.Fill)]
        [UILabel(Show = false)]
        [UIList(Editable = false, ReadOnly = true, ShowFind = true)]
        public List<TItem> Items { get => _items; protected set => SetValue(ref _items, value); }

        protected abstract void SetItems(TFilterModel filterModel);

        [UICommand(UICommandSection.Common, 10), AllarenUIIcon(nameof(AllarenIcons.Refresh)), DisplayName("Odśwież")]
        public void RefreshCommand()
        {
            // Runs before SetItems so the rebuilt rows read current cache contents.
            SessionData.UpdateData(false);
            SetItems(Filter.Model);
        }

        [UICommand(UICommandSection.Common, 20), AllarenUIIcon(nameof(AllarenIcons.Delete)), DisplayName("Usuń")]
        public virtual void DeleteCommand() { }
        /// <summary>
        /// Delete does nothing unless a register overrides it. The registers in ReportsList hide it
        /// instead.
        /// </summary>
        public virtual IUICommandStatus CanDeleteCommand() => UICommandStatus.Available;
    }
}
