namespace FenraNix.Reports.Settings
{
    /// <summary>
    /// How the nodes of a filter group are joined.
    /// </summary>
    public enum ListReportContextFilterGroupType
    {
        And,
        Or,
        NotAnd,
        NotOr
    }
}
