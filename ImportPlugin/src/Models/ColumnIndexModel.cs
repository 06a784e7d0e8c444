/*
 * Holds a spreadsheet-style column name together with its integer index.
 */
namespace ImportPlugin.Models
{
    public class ColumnIndexModel
    {
        public string ColumnName { get; set; }
        public int ColumnIndex { get; set; }
    }
}
