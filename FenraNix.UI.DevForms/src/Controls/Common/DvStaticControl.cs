/*
 * Registers a StaticControl with the DevForms style controller when it is constructed.
 */
using FenraNix.UI.WinForms;
using FenraNix.UI.WinForms.Controls.Common;

namespace FenraNix.UI.DevForms.Controls.Common
{
    public class DvStaticControl : StaticControl
    {
        public DvStaticControl()
        {
            DevFormsStyleController.Register(this);
        }
    }
}
