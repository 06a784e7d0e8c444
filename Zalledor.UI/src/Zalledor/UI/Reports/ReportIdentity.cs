using System;
using System.Collections.Generic;
using System.Linq;
using Zalledor.Data.DB.Entity.Models;
using Zalledor.Data.DT;

namespace Zalledor.UI.Reports
{
    /// <summary>
    /// A list of a unit's view opened as a window: allaren://windows/report?manager=..&amp;view=..
    /// </summary>
    public class ReportIdentity
    {
        public ListReportUnitManagerInfo ManagerInfo { get; }
        public string ViewName { get; }
        public string Caption => ViewName;
        public Uri Address => new Uri("allaren://windows/report?manager=" + Uri.EscapeDataString(ManagerInfo.Manager.GetType().FullName) + "&view=" + Uri.EscapeDataString(ViewName));

        public ReportIdentity(ListReportUnitManagerInfo managerInfo, string viewName)
        {
            ManagerInfo = managerInfo ?? throw new ArgumentNullException(nameof(managerInfo));
            ViewName = viewName ?? throw new ArgumentNullException(nameof(viewName));
        }

        /// <summary>
        /// The identity of the address, or null when it names no known manager or no view.
        /// </summary>
        public static ReportIdentity TryCreateFromUri(Uri uri)
        {
            var query = ListReportManager.ParseQuery(uri);
            var view = query.TryGetValueOrNull("view");
            var manager = ListReportManager.UnitManagers.FirstOrDefault(x => x.GetType().FullName == query.TryGetValueOrNull("manager"));
            return manager == null || string.IsNullOrEmpty(view) ? null : new ReportIdentity(new ListReportUnitManagerInfo(manager), view);
        }
    }

    /// <summary>
    /// A report page opened as a window: allaren://windows/reportpage?id=..
    /// </summary>
    public class ReportPageIdentity
    {
        public ZakladkaRaportowa Page { get; }
        public int Id => Page.ID;
        public string Caption => Page.Nazwa;
        public string MenuId => Page.MenuId;
        public Guid MenuGroupId => Page.MenuGroupId;
        public RecordTID Tid => new RecordTID(nameof(ZakladkaRaportowa), 0, Page.ID);
        public Uri Address => new Uri("allaren://windows/reportpage?id=" + Page.ID);

        public ReportPageIdentity(ZakladkaRaportowa page)
        {
            Page = page ?? throw new ArgumentNullException(nameof(page));
        }

        /// <summary>
        /// The identity of the page the address names among the pages, or null.
        /// </summary>
        public static ReportPageIdentity TryCreateFromUri(Uri uri, IEnumerable<ZakladkaRaportowa> pages)
        {
            if (!int.TryParse(ListReportManager.ParseQuery(uri).TryGetValueOrNull("id"), out var id))
                return null;
            var page = pages.FirstOrDefault(x => x.ID == id);
            return page == null ? null : new ReportPageIdentity(page);
        }
    }
}
