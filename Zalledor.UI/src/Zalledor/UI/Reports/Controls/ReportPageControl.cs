using FenraNix.Reports;
using FenraNix.Reports.Settings;
using FenraNix.Reports.UI;
using FenraNix.UI.Components;
using Zalledor.Data.DB.Entity.Models;
using Zalledor.Settings;

namespace Zalledor.UI.Reports.Controls
{
    /// <summary>
    /// The list of a report page: the page's view of the company unit, with its layout kept in
    /// the page's settings.
    /// </summary>
    public class ReportPageControl : ReportPage
    {
        public ZakladkaRaportowa PageModel { get; }
        public new DbSettingsContext SettingsContext { get; }

        public ReportPageControl(ZakladkaRaportowa pageModel, DbSettingsContext settings)
            : base(ListReportManager.CompanyUnitManager.Unit, settings == null ? null : new LayoutState(settings), pageModel.NazwaWidoku)
        {
            PageModel = pageModel;
            SettingsContext = settings;
        }

        /// <summary>
        /// The grid layout is kept as the text of its context.
        /// </summary>
        internal class LayoutState : IStateContainer
        {
            private readonly DbSettingsContext m_settings;

            public LayoutState(DbSettingsContext settings)
            {
                m_settings = settings;
            }

            public object this[string name]
            {
                get
                {
                    var value = m_settings[name];
                    return value is string text && name == "GridContext" ? ReportManager.LoadListReportContextFromString(text) : value;
                }
                set
                {
                    m_settings[name] = value is ListReportContext context ? ReportManager.SaveListReportContextToString(context) : value;
                    m_settings.Save();
                }
            }
        }
    }
}
