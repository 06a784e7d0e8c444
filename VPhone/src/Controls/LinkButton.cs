using System.Windows.Controls;
using System.Windows.Input;

namespace VPhone.Controls
{
    /// <summary>
    /// A button drawn as a link: its content only, with a hand cursor.
    /// </summary>
    public class LinkButton : Button
    {
        public LinkButton()
        {
            Cursor = Cursors.Hand;
            Template = new ControlTemplate(typeof(LinkButton)) { VisualTree = new System.Windows.FrameworkElementFactory(typeof(ContentPresenter)) };
        }
    }
}
