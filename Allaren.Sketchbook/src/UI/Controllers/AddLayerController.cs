/*
 * Its one command asks the view model's Parent to add a layer with the entered name and active
 * flag, and does nothing without a Parent.
 */
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.Utils;
using System.ComponentModel;
using Allaren.Sketchbook.UI.ViewModels;

namespace Allaren.Sketchbook.UI.Controllers
{
    public class AddLayerController
    {
        [DisplayName("Zatwierdź")]
        public void SetComment(AddLayerVM vm)
        {
            if (vm?.Parent == null) return;
            vm?.Parent.AddLayer(vm.Name, vm.IsActive);
            return;
        }

    }
}
