/*
 * Image element that shows the car icon and is bound to DelegationController by its Element
 * attribute; its size, shape and connectors come from ImageElement.
 */
using Zalledor.Controls.Flowchart.Controllers.Special;
using Zalledor.Forms.Flowchart.Resources;

namespace Zalledor.Controls.Flowchart.Elements
{
    /// <summary>
    /// Creates delegation.
    /// </summary>
    [Element(typeof(DelegationController))]
    public class DelegationElement : ImageElement
    {
        public DelegationElement() : base(Icons.car_24x24)
        {
        }
    }
}
