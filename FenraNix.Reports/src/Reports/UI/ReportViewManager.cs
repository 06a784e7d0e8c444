/*
 * Static entry points that build ReportPage instances and, in the Show methods, open them through
 * UIManager. Each factory first asks SettingsManagerProvider for a state container keyed by a list
 * name or report uid; when no provider is set, settings stays null and the page is created without
 * one. ShowReportSelectDialog blocks until its dialog closes and turns the page's focused or
 * checked records into a list.
 */
using FenraNix.UI.Components;
using System;
using System.Collections;
using FenraNix.Reports.Data;
using FenraNix.Reports.Settings;
using FenraNix.UI;

namespace FenraNix.Reports.UI
{
    public static class ReportViewManager
    {
        /// <summary>
        /// Each factory passes a name or uid string to this provider as the key; leaving it null
        /// makes every page receive null settings.
        /// </summary>
        public static Func<string, IStateContainer> SettingsManagerProvider { get; set; }


        public static IList ShowReportSelectDialog(ReportUnit listUnit, string listName, bool selectMany)
        {
            var settings = SettingsManagerProvider?.Invoke(listName);
            var mode = selectMany ? ReportPageMode.SelectMany : ReportPageMode.Select;
            var page = new ReportPage(listUnit, settings, listName, mode);
            // Reading .Result blocks the calling thread until the dialog window completes.
            var result = UIManager.ShowWindowAsync(page).Result;
            var focusedRow = page.FocusedRecord;

            // Any result other than true, including false or null, yields an empty array.
            if (result.Result != true)
                return Array.Empty<object>();

            if (!selectMany)
                return focusedRow != null ? new object[] { focusedRow } : Array.Empty<object>();

            var checked_ = page.SelectedRecords;
            // When SelectedRecords is null, the focused row alone is returned, or an empty array
            // if no row is focused.
            if (checked_ == null)
            {
                if (focusedRow == null)
                    return Array.Empty<object>();

                checked_ = new object[] { focusedRow };
            }

            return checked_;
        }

        public static void ShowReportDialog(ReportUnit listUnit, string reportUid)
        {
            // The window task is not awaited, so this returns as soon as the window is started.
            UIManager.ShowWindowAsync(CreateReportPage(listUnit, reportUid));
        }

        public static ReportPage CreateReportPage(ReportUnit listUnit, string reportUid)
        {
            var settings = SettingsManagerProvider?.Invoke(reportUid);
            return new ReportPage(listUnit, settings, null);
        }

        public static void ShowReportDialog(ReportUnit listUnit, string listName, string reportUid)
        {
            UIManager.ShowWindowAsync(CreateReportPage(listUnit, listName, reportUid));
        }

        public static ReportPage CreateReportPage(ReportUnit listUnit, string listName, string reportUid)
        {
            // A non-null reportUid is the settings key; when it is null, listName is used instead.
            var settings = SettingsManagerProvider?.Invoke(reportUid ?? listName);
            return CreateReportPage(listUnit, listName, reportUid, ReportPageMode.None, settings);
        }

        public static ReportPage CreateReportPage(ReportUnit listUnit, string listName, string reportUid, ReportPageMode mode, IStateContainer settingsContext, Func<ReportViewExplorer, ListReportContext> defaultContextProvider = null)
        {
            return new ReportPage(listUnit, settingsContext, listName, mode, defaultContextProvider);
        }

        public static void ShowReportDialog(ReportUnit listUnit, ListReportContext template, string reportUid)
        {
            UIManager.ShowWindowAsync(CreateReportPage(listUnit, template, reportUid));
        }

        public static ReportPage CreateReportPage(ReportUnit listUnit, ListReportContext template, string reportUid)
        {
            var settings = SettingsManagerProvider?.Invoke(reportUid);
            // The template is stored in the container only when a provider supplied one; the page
            // is named from template.ViewName in either case.
            if (settings != null)
                settings["GridContext"] = template;

            return new ReportPage(listUnit, settings, template.ViewName);
        }
    }
}
