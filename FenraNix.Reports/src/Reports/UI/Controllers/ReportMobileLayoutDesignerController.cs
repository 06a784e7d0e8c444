using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.Reports.UI.ViewModels;

namespace FenraNix.Reports.UI.Controllers
{
    /// <summary>
    /// Ok changes nothing: its caller reads the layout from the designer.
    /// </summary>
    class ReportMobileLayoutDesignerController
    {
        [UICommand(UICommandBehavior.Success, UIKey.None)]
        public void Ok(ReportMobileLayoutDesignerViewModel model)
        {
        }
    }
}
