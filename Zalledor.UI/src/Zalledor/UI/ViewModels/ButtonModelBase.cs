using System.Drawing;
using FenraNix.UI;

namespace Zalledor.UI.ViewModels
{
    /// <summary>
    /// A button of a button bar ([UIButtons]): its caption, icon and the action it runs (Link).
    /// </summary>
    public class ButtonModelBase
    {
        public string Caption { get; }
        public Image Icon { get; }
        public UIAction Link { get; }

        public ButtonModelBase(string caption, Image icon, UIAction link)
        {
            Caption = caption;
            Icon = icon;
            Link = link;
        }
    }
}
