/*
 * Request and response records for starting a search over a pattern and path scopes, and for
 * cancelling it by the handle that the start response returns.
 */
namespace Foundation.Shell.Contracts.V1.Search;

public record SearchQuery(string Pattern, string[] PathScopes, SearchOptions Options);

public record StartSearchRequest(SearchQuery Query);
public record StartSearchResponse(SearchHandle Handle, string SubscriptionId);
public record CancelSearchRequest(SearchHandle Handle);
public record CancelSearchResponse();
