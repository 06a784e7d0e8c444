using System.Windows.Forms;

namespace ELMEVEX.Controls
{
    /// <summary>
    /// A panel that hosts a control on its own background colour.
    /// </summary>
    public class ColorPanel : Panel
    {
    }
}
