using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FenraNix.Reports;
using FenraNix.Reports.Settings;
using FenraNix.Reports.UI;
using Zalledor.Data.DB;
using Zalledor.Data.DB.Entity.Models;
using Zalledor.Security;
using Zalledor.Settings;
using FenraNix.UI;
using Zalledor.UI.Reports.Commands;
using Zalledor.UI.Reports.Controls;

namespace Zalledor.UI.Reports
{
    /// <summary>
    /// The lists of the app: the unit managers, the report pages and the lists made of their views.
    /// </summary>
    public static class ListReportManager
    {
        private static ListReportUnitManagerWithDesigner s_companyUnitManager;

        /// <summary>
        /// The unit of the company database.
        /// </summary>
        public static ListReportUnitManagerWithDesigner CompanyUnitManager
        {
            get => s_companyUnitManager ?? (s_companyUnitManager = new CompanyReportUnitManager());
            set => s_companyUnitManager = value;
        }
        /// <summary>
        /// The unit the app's own lists use: the company unit.
        /// </summary>
        public static ListReportUnitManagerWithDesigner PrimaryUnitManager => CompanyUnitManager;

        internal static IEnumerable<ListReportUnitManager> UnitManagers
        {
            get { yield return CompanyUnitManager; }
        }

        /// <summary>
        /// The report pages of the main window, as tb_zakladkiraportowe holds them (see LoadPages).
        /// </summary>
        public static IList<ZakladkaRaportowa> Pages { get; } = new List<ZakladkaRaportowa>();

        /// <summary>
        /// Reads the pages from the database again (as the main window starts).
        /// </summary>
        public static void LoadPages()
        {
            Pages.Clear();
            foreach (var page in DbManager.Execute<ZakladkaRaportowa>("SELECT zr_id AS \"ID\", zr_nazwa AS \"Nazwa\", zr_nazwawidoku AS \"NazwaWidoku\", zr_menuid AS \"MenuId\", zr_menugroupid AS \"MenuGroupId\", zr_zrodloszablonutyp AS \"ZrodloSzablonuTyp\", "
                + "zr_zrodloschematywidokuids AS \"ZrodloSchematyWidokuIds\", zr_czydostepnawtrybieczytnika AS \"CzyDostepnaWTrybieCzytnika\", zr_uzytkownicy AS \"Uzytkownicy\" FROM tb_zakladkiraportowe ORDER BY zr_id"))
                Pages.Add(page);
        }
        /// <summary>
        /// A page was stored or deleted (the windows offered change with it).
        /// </summary>
        public static event Action PagesChanged;

        /// <summary>
        /// Stores a page added or changed.
        /// </summary>
        public static void SavePage(ZakladkaRaportowa page)
        {
            DbManager.ExecuteNonQuery("INSERT INTO tb_zakladkiraportowe VALUES ({0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}) ON CONFLICT (zr_id) DO UPDATE SET zr_nazwa = EXCLUDED.zr_nazwa, zr_nazwawidoku = EXCLUDED.zr_nazwawidoku, "
                + "zr_menuid = EXCLUDED.zr_menuid, zr_menugroupid = EXCLUDED.zr_menugroupid, zr_zrodloszablonutyp = EXCLUDED.zr_zrodloszablonutyp, zr_zrodloschematywidokuids = EXCLUDED.zr_zrodloschematywidokuids, "
                + "zr_czydostepnawtrybieczytnika = EXCLUDED.zr_czydostepnawtrybieczytnika, zr_uzytkownicy = EXCLUDED.zr_uzytkownicy",
                page.ID, page.Nazwa, page.NazwaWidoku, page.MenuId, page.MenuGroupId, page.ZrodloSzablonuTyp, page.ZrodloSchematyWidokuIds.ToArray(), page.CzyDostepnaWTrybieCzytnika, page.Uzytkownicy.ToArray());
            PagesChanged?.Invoke();
        }
        public static void DeletePage(ZakladkaRaportowa page)
        {
            DbManager.ExecuteNonQuery("DELETE FROM tb_zakladkiraportowe WHERE zr_id = {0}", page.ID);
            PagesChanged?.Invoke();
        }

        public static IList<ZakladkaRaportowa> GetPages() => Pages.ToList();
        public static ZakladkaRaportowa GetPage(int id) => Pages.FirstOrDefault(x => x.ID == id);

        public static SettingLocation GetReportPageSettingsLocation(ReportPageIdentity identity, Guid instanceId) => GetReportPageSettingsLocation(identity.Id, instanceId);
        public static SettingLocation GetReportPageSettingsLocation(int pageId, Guid instanceId)
            => new SettingLocation(string.Empty, "ReportPages", pageId + "/" + instanceId.ToString("N"), SettingOwnerType.User, AllarenAppContext.UserID.ToString());

        /// <summary>
        /// The manager of the unit the list's view belongs to.
        /// </summary>
        public static ListReportUnitManagerInfo GetUnitManager(ListReportContext context)
        {
            var unit = context.Directory?.Unit;
            var manager = UnitManagers.FirstOrDefault(x => unit == null || IsOfUnit(unit, x.Unit)) ?? CompanyUnitManager;
            return new ListReportUnitManagerInfo(manager);
        }
        private static bool IsOfUnit(FenraNix.Reports.Data.ReportUnit unit, FenraNix.Reports.Data.ReportUnit managerUnit)
        {
            for (var u = unit; u != null; u = u.BaseUnit)
                if (ReferenceEquals(u, managerUnit))
                    return true;
            return false;
        }

        /// <summary>
        /// The name the commands of a manager's view are exported under.
        /// </summary>
        public static string GetCommandContractName(Type unitManagerType, string viewName) => unitManagerType.FullName + "/" + viewName;

        /// <summary>
        /// Views of a unit are open to every user that can run the program.
        /// </summary>
        public static bool HasPermission(ListReportUnitManagerInfo managerInfo, string viewName) => managerInfo.Manager.HasView(viewName);

        public static ReportPage CreateReportPage(ReportIdentity identity, Guid instanceId)
        {
            var settings = new DbSettingsContext(new SettingLocation(string.Empty, "Reports", GetCommandContractName(identity.ManagerInfo.Manager.GetType(), identity.ViewName) + "/" + instanceId.ToString("N"), SettingOwnerType.User, AllarenAppContext.UserID.ToString()));
            return new ReportPage(identity.ManagerInfo.Manager.Unit, new ReportPageControl.LayoutState(settings), identity.ViewName);
        }

        #region Lists

        public static ListReportView CreateListReportView(string viewName) => CreateListReportView(viewName, null);
        public static ListReportView CreateListReportView(string viewName, DbSettingsContext settings, Guid? id = null)
            => CreateView(ListReportContext.CreateDefault(PrimaryUnitManager.Unit, viewName), settings, id);
        public static ListReportView CreateListReportViewFromQuery(string sourceViewName, string query, DbSettingsContext settings, Guid? id = null)
            => CreateView(ReportSource.CreateFormQuery(PrimaryUnitManager.Unit, sourceViewName, query).Context, settings, id);
        public static ListReportView CreateListReportViewFromDataSource(IList dataSource, DbSettingsContext settings, Guid? id = null)
            => CreateView(ReportSource.CreateFormDataSource(PrimaryUnitManager.Unit, dataSource).Context, settings, id);

        /// <summary>
        /// A list keeps the layout saved under its id (or view) in the settings, if any.
        /// </summary>
        private static ListReportView CreateView(ListReportContext context, DbSettingsContext settings, Guid? id)
        {
            if (settings != null && settings[GetLayoutName(context, id)] is string text)
            {
                var saved = ReportManager.LoadListReportContextFromString(text);
                if (saved.ViewName == context.ViewName)
                {
                    saved.Initialize(context.Directory);
                    context = saved;
                }
            }
            return new ListReportView(context);
        }
        private static string GetLayoutName(ListReportContext context, Guid? id) => "List/" + (id?.ToString("N") ?? context.ViewName);

        #endregion

        #region List commands

        /// <summary>
        /// The list's layout as its view gives it by default.
        /// </summary>
        public static void LoadDefaultReportControlState(ListReportControlInfo info)
        {
            var context = info.GridContext;
            if (context?.Directory != null)
                info.GridContext = ListReportContext.CreateDefault(context.Directory.Unit, context.ViewName);
        }
        /// <summary>
        /// The layout a report page keeps in its settings; other lists keep none.
        /// </summary>
        public static IUICommandResult LoadReportControlStateFromDb(ListReportControlInfo info)
        {
            if (info.Component is ReportPage page && page.SettingsContext?["GridContext"] is ListReportContext saved && saved.ViewName == page.GridContext?.ViewName)
            {
                saved.Initialize(page.GridContext.Directory);
                page.GridContext = saved;
                return null;
            }
            return UICommand.OperationCancelled();
        }
        public static void SaveReportControlStateToDb(ListReportControlInfo info)
        {
            if (info.Component is ReportPage page && page.SettingsContext != null)
                page.SettingsContext["GridContext"] = page.GridContext;
        }
        public static void ShowReportControlSettings(ListReportControlInfo info) => AllarenUIManager.Wait(info.Component.ShowSettingsAsync());
        /// <summary>
        /// The charts window of the list's grid, over the list's data.
        /// </summary>
        public static void ShowReportControlCharts(ListReportControlInfo info)
            => FenraNix.Utils.MethodUtils.Get(info.Component.ListControl.GetType(), "ShowChart", true, true).Invoke(info.Component.ListControl, null);
        /// <summary>
        /// The list's grid written as a sheet (as its data, or as it looks) to the file the user picks.
        /// </summary>
        public static void ExportReportControl(ListReportControlInfo info, bool wysiwyg)
        {
            string fileName = null;
            if (AllarenUIFileManager.SelectNewFile(ref fileName, "*.xlsx|*.xlsx"))
                ((DevExpress.XtraGrid.GridControl)info.Component.ListControl).ExportToXlsx(fileName, new DevExpress.XtraPrinting.XlsxExportOptionsEx(DevExpress.XtraPrinting.TextExportMode.Text)
                    { ExportType = wysiwyg ? DevExpress.Export.ExportType.WYSIWYG : DevExpress.Export.ExportType.DataAware });
        }

        #endregion

        internal static Dictionary<string, string> ParseQuery(Uri uri)
        {
            var result = new Dictionary<string, string>();
            foreach (var part in uri.Query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var i = part.IndexOf('=');
                if (i > 0)
                    result[Uri.UnescapeDataString(part.Substring(0, i))] = Uri.UnescapeDataString(part.Substring(i + 1));
            }
            return result;
        }
        internal static string TryGetValueOrNull(this Dictionary<string, string> values, string key) => values.TryGetValue(key, out var value) ? value : null;
    }
}
