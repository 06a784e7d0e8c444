namespace Foundation.Shell.Contracts.V1.Search;

/// <summary>
/// Event type names for search results and completion.
/// </summary>
public static class SearchEventTypes
{
    public const string Results   = "search.results";
    public const string Completed = "search.completed";
}
