using Zalledor.Controls.Flowchart.Controllers;
using Zalledor.Forms.Flowchart.Resources;

namespace Zalledor.Controls.Flowchart.Elements
{
    /// <summary>
    /// Creates new attachment by text template.
    /// </summary>
    [Element(typeof(DefaultController))]
    public class AttachmentTemplateElement : ImageElement
    {
        public AttachmentTemplateElement() : base(Icons.document_24x24)
        {
        }
    }
}
