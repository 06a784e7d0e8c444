using FenraNix.UI.Components;

namespace ImportPlugin.Models
{
    /// <summary>
    /// The result of one file row (RowIndex is the row number in the sheet; 0 for messages of the
    /// whole run).
    /// </summary>
    public class RowResultModel
    {
        public int RowIndex { get; set; }
        public DataStateType Status { get; set; }
        public string Message { get; set; }
    }
}
