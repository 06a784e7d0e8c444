/*
 * Declares a controller with two actions that take a ReportFromQueryViewModel, and only Create
 * carries the UICommand attribute.
 */
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.DB;
using FenraNix.DB.Schema;
using FenraNix.Reports.Data;
using FenraNix.Reports.Models;
using FenraNix.Reports.UI.ViewModels;

namespace FenraNix.Reports.UI.Controllers
{
    /// <summary>
    /// Both actions have empty bodies and change nothing.
    /// </summary>
    class ReportFromQueryController
    {
        [UICommand(UICommandBehavior.Success, UIKey.None)]
        public void Create(ReportFromQueryViewModel model)
        {
        }
        /// <summary>
        /// Unlike Create, Validate has no UICommand attribute.
        /// </summary>
        public void Validate(ReportFromQueryViewModel model)
        {
        }
    }
}
