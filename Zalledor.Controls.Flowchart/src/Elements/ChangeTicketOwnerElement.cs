/*
 * Image element that shows the user-go icon and is bound to DefaultController; its size, shape and
 * connectors come from ImageElement.
 */
using Zalledor.Controls.Flowchart.Controllers;
using Zalledor.Forms.Flowchart.Resources;

namespace Zalledor.Controls.Flowchart.Elements
{
    [Element(typeof(DefaultController))]
    public class ChangeTicketOwnerElement : ImageElement
    {
        public ChangeTicketOwnerElement() : base(Icons.user_go_24x24)
        {
        }
    }
}
