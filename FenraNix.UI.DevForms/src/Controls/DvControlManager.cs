/*
 * Adds nothing to the WinForms control manager it derives from: the constructor is empty, so all
 * behaviour comes from the base class.
 */
using DevExpress.XtraEditors;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Ribbons;
using FenraNix.UI.DevForms.Controls.Ribbons;
using FenraNix.UI.DevForms.Controls.Views;
using FenraNix.UI.WinForms.Controls;
using FenraNix.Utils;

namespace FenraNix.UI.DevForms.Controls
{
    class DvControlManager : WinFormsControlManager
    {
        public DvControlManager()
        {
           
        }
    }
}
