/*
 * Registers a SimpleLink label with the DevForms style controller when it is constructed.
 */
using FenraNix.UI.WinForms;
using FenraNix.UI.WinForms.Controls.Common;

namespace FenraNix.UI.DevForms.Controls.Common
{
    public class DvLabelControl : SimpleLink
    {
        public DvLabelControl()
        {
            DevFormsStyleController.Register(this);
        }
    }
}
