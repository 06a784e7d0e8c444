/*
 * Form that attaches employees to a department. For a new entity it takes the department from
 * ParamsHelper and builds an EmployeesGroupView of candidates. On save it hands persistence to
 * that group view instead of saving the EmployeeModel itself. CanSaveCommand reports the group's
 * current selection through ResetVersion before returning the base status.
 */
using Zalledor.UI;
using System.ComponentModel;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using Allaren.DB.Entities;
using Allaren.ViewModels.Common;
using Allaren.ViewModels.Common.Components;
using Allaren.Helpers;
using Allaren.Helpers.Extensions;

namespace Allaren.ViewModels.Settings.DepartmentViewModels
{
    [UIWindowLayout(MinWidth = 500, MinHeight = 400)]
    public class DepartmentEmployeesFormView : FormViewModel<EmployeeModel>
    {
        private EmployeesGroupView _employeesGrouped;

        internal override void SetFormView()
        {
            // The department id must be set before the group view is built, because the view is
            // created from Entity.DepartmentId.
            if (Entity.IsNew)
            {
                Entity.DepartmentId = ParamsHelper.Department.Id;
            }

            _employeesGrouped = new EmployeesGroupView(Entity.DepartmentId);
        }

        [UICommand(UICommandBehavior.Primary, UIKey.None, 30, Shortcut = UIKey.Alt | UIKey.D)]
        [UIIcon(typeof(AllarenIcons), nameof(AllarenIcons.ArrowDown))]
        [DisplayName("Dołącz zaznaczone")]
        public override void SaveCommand()
        {
        }

        [UILabel(Show = false)]
        [UILayout(36, RowSizeMode = SizeMode.Expand)]
        public EmployeesGroupView EmployeesGrouped { get => _employeesGrouped; }

        public bool EmployeesGroupedCanRead { get => !Entity.Id.HasValue; }

        public override IUICommandStatus CanSaveCommand()
        {
            // Selection matters only while the entity has no Id. A count above zero resets the
            // version to 1 and a count of zero resets it to 0. A null SelectedItems leaves the
            // version untouched.
            if (!Entity.Id.HasValue)
            {
                if(_employeesGrouped.SelectedItems?.Count > 0)
                    ResetVersion(1);
                else if (_employeesGrouped.SelectedItems?.Count == 0)
                    ResetVersion(0);
            }
            return base.CanSaveCommand();
        }

        public IUICommandStatus CanHelpCommand() => UICommandStatus.UnavailableHidden;

        internal override bool SaveFormData()
        {
            // A new entity saves through the group view, which updates the selected employees. An
            // existing entity uses the base save.
            if (Entity.IsNew)
                return EmployeesGrouped.SaveData();

            return base.SaveFormData();
        }

        public override string ToString() => "Pracownicy";
    }
}
