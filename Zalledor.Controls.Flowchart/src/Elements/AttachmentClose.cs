/*
 * Image element that shows the document icon and is bound to AttachmentCloseController;
 * ImageElement supplies its size, shape and connectors.
 */
using Zalledor.Controls.Flowchart.Controllers.Special;
using Zalledor.Forms.Flowchart.Resources;

namespace Zalledor.Controls.Flowchart.Elements
{
    [Element(typeof(AttachmentCloseController))]
    public class AttachmentClose : ImageElement
    {
        public AttachmentClose() : base(Icons.document_24x24)
        {
        }
    }
}
