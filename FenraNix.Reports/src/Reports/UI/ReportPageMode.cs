namespace FenraNix.Reports.UI
{
    /// <summary>
    /// What a report page is opened for: browsing, or selecting one or many records.
    /// </summary>
    public enum ReportPageMode
    {
        None,
        Select,
        SelectMany
    }
}
