namespace Zalledor.Searching
{
    /// <summary>
    /// One hit: the text shown, its category, an icon and the value acted on when picked.
    /// </summary>
    public interface ISearchResult
    {
        string Title { get; }
        string Description { get; }
        object Image { get; }
        object Value { get; }
    }
}
