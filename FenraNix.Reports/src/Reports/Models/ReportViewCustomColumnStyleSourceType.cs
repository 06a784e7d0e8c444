/*
 * Where a custom column style takes its value from.
 */
namespace FenraNix.Reports.Models
{
    public enum ReportViewCustomColumnStyleSourceType
    {
        PropertyValue = 0,
        Primitive = 1
    }
}
