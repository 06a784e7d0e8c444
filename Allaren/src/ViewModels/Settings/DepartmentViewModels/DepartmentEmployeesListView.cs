/*
 * List of one department's employees. Editing is unavailable, and each change made through the
 * form reloads the whole list. Deleting detaches the focused employee from the department after a
 * Yes/No prompt rather than removing the employee record.
 */
using Zalledor.UI;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using Allaren.DB.Entities;
using Allaren.HrDB;
using Allaren.ViewModels.Common;

namespace Allaren.ViewModels.Settings.DepartmentViewModels
{
    [UIWindowLayout(MinWidth = 400, MinHeight = 400)]
    public class DepartmentEmployeesListView : ListViewModel<DepartmentEmployeesItemView, DepartmentEmployeesFormView, EmployeeModel>
    {
        public DepartmentEmployeesListView(EmployeeModel model)
            : base(model, true)
        { }

        internal override void UpdateListAfterEdit() => SetItems();

        /// <summary>
        /// Returns true only after the user confirms. With no focused item or a "No" answer,
        /// nothing changes and false is returned.
        /// </summary>
        public override bool DeleteCommand()
        {
            if (FocusedItem != null)
            {
                var model = FocusedItem.Entity;
                var result = AllarenUIManager.ShowMessageBox($"Usunąć {model.Nazwisko} {model.Imie} z jednostki organizacyjnej?",
                "Usuń z jednostki organizacyjnej",
                System.Windows.Forms.MessageBoxButtons.YesNo);

                if (result == System.Windows.Forms.DialogResult.Yes)
                {
                    // Clearing DepartmentId and upserting keeps the employee record. The employee
                    // then reappears among the unassigned candidates EmployeesGroupView offers.
                    model.DepartmentId = null;
                    DbUnit<EmployeeModel>.Repository.UpsertOne(model);
                    SetSelectedItemAfterDel();
                    return true;
                }
            }
            return false;
        }

        public override IUICommandStatus CanEdit() => UICommandStatus.Unavailable;

        public override string ToString() => "Pracownicy jednostki organizacyjnej";
    }
}
