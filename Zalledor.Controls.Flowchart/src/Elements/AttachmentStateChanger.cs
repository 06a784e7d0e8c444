/*
 * Image element that shows the seal icon and is bound to DefaultController; ImageElement supplies
 * its size, shape and connectors.
 */
using Zalledor.Controls.Flowchart.Controllers;
using Zalledor.Forms.Flowchart.Resources;

namespace Zalledor.Controls.Flowchart.Elements
{
    [Element(typeof(DefaultController))]
    public class AttachmentStateChanger : ImageElement
    {
        public AttachmentStateChanger() : base(Icons.seal_24x24)
        {
        }
    }
}
