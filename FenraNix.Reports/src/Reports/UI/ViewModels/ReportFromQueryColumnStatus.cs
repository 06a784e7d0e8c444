/*
 * Status values a column can take in report-from-query view models.
 */
namespace FenraNix.Reports.UI.ViewModels
{
    enum ReportFromQueryColumnStatus
    {
        New,
        NoChanges,
        ChangeType,
        Skip,
        Remove,
        Error
    }
}
