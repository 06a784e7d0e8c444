using System.Collections.Generic;

namespace Zalledor.Searching
{
    /// <summary>
    /// One titled group of the search screen; Search gives null when nothing in it matches.
    /// </summary>
    public interface ISearchGroup
    {
        string Title { get; }
        IList<ISearchResult> Search(string query);
    }
}
