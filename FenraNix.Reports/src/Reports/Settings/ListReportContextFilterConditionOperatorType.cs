namespace FenraNix.Reports.Settings
{
    /// <summary>
    /// The operator of a filter condition. The order matters: IsNull..NotIn are offered for every
    /// type, Equal..LessOrEqual are the comparisons, StartsWith..NotContains the text matches.
    /// </summary>
    public enum ListReportContextFilterConditionOperatorType
    {
        None,
        IsNull,
        IsNotNull,
        Equal,
        NotEqual,
        Greater,
        GreaterOrEqual,
        Less,
        LessOrEqual,
        Between,
        NotBetween,
        In,
        NotIn,
        StartsWith,
        NotStartsWith,
        EndsWith,
        NotEndsWith,
        Contains,
        NotContains
    }
}
