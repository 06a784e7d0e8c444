namespace Foundation.Shell.Contracts.V1.Search;

/// <summary>
/// Request op names to start or cancel a search.
/// </summary>
public static class SearchOps
{
    public const string Start  = "search.start";
    public const string Cancel = "search.cancel";
}
