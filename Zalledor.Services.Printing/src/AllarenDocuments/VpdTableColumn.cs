/*
 * Column metadata: HasData decides removal in RemoveEmptyColumns, while Width and MaximumWidth
 * feed the table's width calculation.
 */
using System.Diagnostics;

namespace Zalledor.Services.Printing.AllarenDocuments
{
    [DebuggerDisplay("{OrginName} - {Width} - {MaximumWidth}")]
    public class VpdTableColumn
    {
        public string OrginName { get; set; }
        public int OrginIndex { get; set; }
        public VpdLength? Width { get; set; }
        public VpdLength? MaximumWidth { get; set; }
        public bool HasData { get; set; }
    }
}
