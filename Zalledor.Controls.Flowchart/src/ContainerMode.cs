/*
 * Names the interaction modes of a flowchart container, from scrolling and moving items to
 * connecting, adding and selecting elements.
 */
using System.Windows.Forms;

using Control = System.Windows.Forms.Control;

namespace Zalledor.Controls.Flowchart
{
    public enum ContainerMode
    {
        Normal,
        Scrolling,
        MoveingItems,
        MoveingConnector,
        ResizingElement,
        ConnectElements,
        AddElement,
        Selecting,
    }
}
