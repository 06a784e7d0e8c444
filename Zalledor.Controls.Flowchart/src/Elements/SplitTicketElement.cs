using Zalledor.Controls.Flowchart.Controllers.Special;
using Zalledor.Forms.Flowchart.Resources;

namespace Zalledor.Controls.Flowchart.Elements
{
    /// <summary>
    /// Creates new ticket and set current as branch of it.
    /// </summary>
    [Element(typeof(SplitTicketController))]
    public class SplitTicketElement : ImageElement
    {
        public SplitTicketElement() : base(Icons.document_split_24x24)
        {
        }
    }
}
