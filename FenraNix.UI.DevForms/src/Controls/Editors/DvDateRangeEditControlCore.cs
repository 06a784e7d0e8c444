/*
 * Date range editor core that registers each instance with DevFormsStyleController when
 * constructed.
 */
using FenraNix.UI.WinForms.Controls.Editors;

namespace FenraNix.UI.DevForms.Controls.Editors
{
    public class DvDateRangeEditControlCore : DateTimeRangeEditControlCore
    {
        public DvDateRangeEditControlCore() => DevFormsStyleController.Register(this);
    }
}
