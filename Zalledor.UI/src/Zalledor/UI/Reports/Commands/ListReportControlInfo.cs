using FenraNix.Reports.Settings;
using FenraNix.Reports.UI;

namespace Zalledor.UI.Reports.Commands
{
    /// <summary>
    /// The list a list command works on, and the window content or owner it was found in.
    /// </summary>
    public class ListReportControlInfo
    {
        public ReportComponent Component { get; }
        public object Owner { get; }

        public ListReportContext GridContext
        {
            get => Component.Context;
            set => Component.Context = value;
        }

        public ListReportControlInfo(ReportComponent component, object owner)
        {
            Component = component;
            Owner = owner;
        }

        public void RefreshList() => Component.Refresh();
    }
}
