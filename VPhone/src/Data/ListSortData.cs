using System;
using System.ComponentModel;

namespace VPhone.Data
{
    /// <summary>
    /// The column a list is sorted by in the database, and the direction (kept in TableSettings).
    /// </summary>
    [Serializable]
    public class ListSortData
    {
        public string ColumnName { get; set; }
        public ListSortDirection Direction { get; set; }
    }
}
