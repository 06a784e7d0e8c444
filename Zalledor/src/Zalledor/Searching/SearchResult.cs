/*
 * A plain settable ISearchResult that a search group can fill in and return as a hit.
 */
namespace Zalledor.Searching
{
    public class SearchResult : ISearchResult
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public object Image { get; set; }
        public object Value { get; set; }
    }
}
