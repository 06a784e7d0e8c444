/*
 * Its one command writes the view model's comment text onto its shape info, and does nothing when
 * the view model or its Info is null.
 */
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.Utils;
using System.ComponentModel;
using Allaren.Sketchbook.UI.ViewModels;

namespace Allaren.Sketchbook.UI.Controllers
{
    public class AddCommentController
    {
        [DisplayName("Zatwierdź")]
        public void SetComment(AddCommentVM vm)
        {
            if (vm?.Info == null) return;
            vm.Info.ChangeCommment(vm.Comment);
            return;

        }

    }
}
