using Foundation.Shell.Contracts.V1.Common;

namespace Foundation.Shell.Contracts.V1.Search;

/// <summary>
/// Handle for tracking a search operation.
/// </summary>
public record SearchHandle(string Value);

/// <summary>
/// Options for performing a search.
/// </summary>
public record SearchOptions(
    bool CaseSensitive,
    bool Regex,
    bool IncludeHidden,
    bool IncludeDirectories,
    int? MaxResults);

/// <summary>
/// Event containing search results.
/// </summary>
public record SearchResultsEvent(SearchHandle Handle, SearchResultMatch[] Matches);

/// <summary>
/// Event indicating search has completed.
/// </summary>
public record SearchCompletedEvent(
    SearchHandle Handle,
    int TotalMatches,
    bool HitMaxResults,
    bool Cancelled,
    long ElapsedMilliseconds);

/// <summary>
/// A single match result from a search.
/// </summary>
public record SearchResultMatch(FileEntry Entry, double Score, string MatchSnippet);
