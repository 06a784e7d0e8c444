/*
 * Image element that shows the clock-delete icon and is bound to DefaultController; ImageElement
 * supplies its fixed 40x40 box and both connectors.
 */
using Zalledor.Controls.Flowchart.Controllers;
using Zalledor.Forms.Flowchart.Resources;

namespace Zalledor.Controls.Flowchart.Elements
{
    [Element(typeof(DefaultController))]
    public class CancelReservationElement : ImageElement
    {
        public CancelReservationElement() : base(Icons.clock_delete_24x24)
        {
        }
    }
}
