/*
 * Image element that shows the silver flag icon and is bound to DefaultController; ImageElement
 * gives it a fixed 40x40 box, a top input and a bottom output.
 */
using Zalledor.Controls.Flowchart.Controllers;
using Zalledor.Forms.Flowchart.Resources;

namespace Zalledor.Controls.Flowchart.Elements
{
    /// <summary>
    /// Sets state cancel for ticket.
    /// </summary>
    [Element(typeof(DefaultController))]
    public class SetCancelStateElement : ImageElement
    {
        public SetCancelStateElement() : base(Icons.flag_silver_24x24)
        {
        }
    }
}
