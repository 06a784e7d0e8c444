/*
 * Lists employees under the title Kontrakty B2B, using EmployeeListViewBase with the given model
 * and parent.
 */
using Allaren.DB.Entities;
using Allaren.ViewModels.Personel.EmployeeViewModels;

namespace Allaren.ViewModels.Comp
{
    public class B2BListView : EmployeeListViewBase
    {
        public B2BListView(EmployeeModel model, object parent) : base(model, parent) { }
        public override string ToString() => "Kontrakty B2B";
    }
}
