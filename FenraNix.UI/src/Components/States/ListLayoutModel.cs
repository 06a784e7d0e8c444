using System.Collections.Generic;

namespace FenraNix.UI.Components.States
{
    /// <summary>
    /// Saved state of a list: its columns in display order and which panels and footers show.
    /// </summary>
    public class ListLayoutModel
    {
        public bool FindVisible { get; set; }
        public bool FooterVisible { get; set; }
        public bool GroupFooterVisible { get; set; }
        public bool GroupByVisible { get; set; }
        public List<ListLayoutColumnModel> Columns { get; set; } = new List<ListLayoutColumnModel>();
    }

    /// <summary>
    /// Saved state of one list column. A null SortIndex leaves the column unsorted; a zero Width
    /// keeps the default.
    /// </summary>
    public class ListLayoutColumnModel
    {
        public string Name { get; set; }
        public string Caption { get; set; }
        public int? SortIndex { get; set; }
        public bool SortDescending { get; set; }
        public int? GroupIndex { get; set; }
        public bool Hidden { get; set; }
        public bool AutoSize { get; set; }
        public int Width { get; set; }
        public int MinWidth { get; set; }
        public List<ListLayoutColumnSummaryModel> Summaries { get; set; } = new List<ListLayoutColumnSummaryModel>();
        public List<ListLayoutColumnSummaryModel> GroupSummaries { get; set; } = new List<ListLayoutColumnSummaryModel>();
    }

    /// <summary>
    /// A summary shown under a column (in the footer, or in the group footers).
    /// </summary>
    public class ListLayoutColumnSummaryModel
    {
        public UISummaryType Type { get; set; }
    }
}
