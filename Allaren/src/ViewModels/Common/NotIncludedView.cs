using FenraNix.UI.Annotations;
using Allaren.ViewModels.Common.Controllers;

namespace Allaren.ViewModels.Common
{
    /// <summary>
    /// A screen of the module that this build does not include (declarations, GUS/PFRON registers,
    /// loans, bailiffs, examples): it opens and says so.
    /// </summary>
    [UIWindow(UIWindowType.Dialog)]
    public abstract class NotIncludedView : BaseViewModel
    {
        [UILayout(0, 0)]
        [UILabel(Show = false)]
        [UIText]
        public string Text => ToString() + ": ekran nie wchodzi w skład tej wersji modułu.";
    }
}
