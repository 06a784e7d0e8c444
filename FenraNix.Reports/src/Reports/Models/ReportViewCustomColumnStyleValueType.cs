/*
 * How a custom column style value is interpreted.
 */
namespace FenraNix.Reports.Models
{
    public enum ReportViewCustomColumnStyleValueType
    {
        Macro = 0,
        Dictionary = 1
    }
}
