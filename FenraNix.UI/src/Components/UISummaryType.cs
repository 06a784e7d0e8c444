namespace FenraNix.UI.Components
{
    /// <summary>
    /// The total a list shows under a column.
    /// </summary>
    public enum UISummaryType
    {
        None,
        Sum,
        Min,
        Max,
        Count,
        Average,
        Custom
    }
}
