/*
 * Report view variant that adds nothing to what InfoModel provides.
 */
namespace FenraNix.Reports.Models
{
    public class ReportViewVariantModel : InfoModel
    {
        // Constructor

        public ReportViewVariantModel()
        {

        }
    }
}
