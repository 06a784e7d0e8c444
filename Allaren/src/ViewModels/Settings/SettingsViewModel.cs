/*
 * Shows the cached organisational units and a plug-in component form, and opens the employees of a
 * unit. DepartmentEmployeesCommand stores the focused unit in ParamsHelper and then opens a list
 * built from a model carrying that unit's id with CzyAktywny set. The list goes into the crumb bar
 * or, without one, a window.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using Allaren.DB.Entities;
using Allaren.Helpers;
using Allaren.ViewModels.App;
using Allaren.ViewModels.Common;
using Allaren.ViewModels.Common.Controllers;
using Allaren.ViewModels.Settings.DepartmentViewModels;

namespace Allaren.ViewModels.Settings
{
    public enum SettingsMenuEnum
    {
        SYSTEM
    }

    public class DepartmentItemView : ItemViewModel<Department>
    {
        [UIListColumn(10)]
        [DisplayName("Kod")]
        public string Code => Entity.Code;

        [UIListColumn(14, AutoSize = true)]
        [DisplayName("Nazwa")]
        public string Name => Entity.Name;
    }

    /// <summary>The module's settings: organisational units and their employees, plug-in payroll components.</summary>
    public class SettingsViewModel : BaseViewModel
    {
        public SettingsViewModel(SettingsMenuEnum menu)
        {
            Menu = menu;
            // The units are read once, when the view is built.
            Departments = CacheHelper<Department>.GetList().Select(i => new DepartmentItemView { Entity = i }).ToList();
        }

        [Browsable(false)]
        public SettingsMenuEnum Menu { get; }

        [UILayout(0, 0, RowSizeMode = SizeMode.Fill)]
        [DisplayName("Jednostki organizacyjne")]
        [UIList(FocusedItemProperty = nameof(FocusedDepartment), EnterCommand = nameof(DepartmentEmployeesCommand), Editable = false, ReadOnly = true)]
        public List<DepartmentItemView> Departments { get; }

        [Browsable(false)]
        public DepartmentItemView FocusedDepartment { get; set; }

        [UILayout(1, 0)]
        [DisplayName("Składnik z pluginu")]
        public Helpers.PluginComponenetFormView PluginComponent { get; } = new Helpers.PluginComponenetFormView { IsEditable = true };

        [UICommand(UICommandSection.Common, 10), DisplayName("Pracownicy jednostki")]
        public IUICommandResult DepartmentEmployeesCommand()
        {
            // Set before the list view is created, so anything that view reads from ParamsHelper
            // already sees this unit.
            ParamsHelper.Department = FocusedDepartment.Entity;
            var view = new DepartmentEmployeesListView(new EmployeeModel { DepartmentId = FocusedDepartment.Entity.Id, CzyAktywny = true });
            var crumbBar = GetParent<CrumbBarViewModel>();
            if (crumbBar == null)
                return UICommand.ShowWindow(view);
            crumbBar.AddCrumbView(view);
            return null;
        }
        /// <summary>
        /// Keeps the command from running with no focused unit, since it dereferences
        /// FocusedDepartment.Entity without a check.
        /// </summary>
        public IUICommandStatus CanDepartmentEmployeesCommand() => FocusedDepartment != null ? UICommandStatus.Available : UICommandStatus.Unavailable;

        public override string ToString() => "Ustawienia";
    }
}
