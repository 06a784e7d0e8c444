/*
 * Builds the MEF contract names under which app elements and window commands are exported, and the
 * lists of names used to look them up. Exports keyed by usage, module window id or window type
 * plus id each become one name. GetContractNames yields the names a lookup should try, either for
 * a module window or app mode, or for a window type and id going from exact to catch-all. Export
 * and lookup both go through the same private GetContractName helpers, so a change there changes
 * both sides together.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Reflection;
using System.Runtime.InteropServices;
using Zalledor.UI.Reports;
using Zalledor.UI.Views.Native;
using FenraNix.Reports.UI;

namespace Zalledor.App.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public abstract class AllarenAppElementExportAttribute : ExportAttribute
    {
        /// <summary>
        /// Stands for every window: exports made with it produce the last, catch-all name that the
        /// type-based GetContractNames yields for any window type.
        /// </summary>
        public static Type AnyWindowType => typeof(object);

        /// <summary>
        /// NormalMainWindow maps to a null name, which MEF treats as the default contract name of
        /// contractType; every other usage is exported under its enum name.
        /// </summary>
        protected AllarenAppElementExportAttribute(AllarenAppElementUsage usage, Type contractType) : base(GetContractName(usage), contractType) { }
        /// <summary>
        /// The id is used unchanged as the contract name, so it matches the first name
        /// GetContractNames(moduleWindowId) yields.
        /// </summary>
        protected AllarenAppElementExportAttribute(string moduleWindowId, Type contractType) : base(moduleWindowId, contractType) { }
        protected AllarenAppElementExportAttribute(Type windowType, string windowId, Type contractType) : base(GetContractName(windowType, windowId), contractType) { }

        /// <summary>
        /// A module window id yields the id itself, then the shared AllModulesWindows name. Without
        /// an id, the name depends on the app mode (the reader's adds the status and command strip
        /// exports). In a mode other than Normal or Reader nothing is yielded, so nothing matches.
        /// </summary>
        public static IEnumerable<string> GetContractNames(string moduleWindowId)
        {
            if (!string.IsNullOrEmpty(moduleWindowId))
            {
                yield return moduleWindowId;
                yield return GetContractName(AllarenAppElementUsage.AllModulesWindows);
            }
            else switch (ApplicationInfo.AllarenAppMode)
                {
                    case AllarenAppMode.Normal:
                        yield return GetContractName(AllarenAppElementUsage.NormalMainWindow);
                        yield break;

                    case AllarenAppMode.Reader:
                        yield return GetContractName(AllarenAppElementUsage.ReaderMainWindow);
                        // The reader window's status bar and command strip.
                        yield return GetContractName(AllarenAppElementUsage.Status);
                        yield return GetContractName(AllarenAppElementUsage.CommandStrip);
                        yield break;
                }
        }
        /// <summary>
        /// Names run from most to least specific. Example: for a type without a Guid attribute,
        /// with full name N.W in assembly A and id "x", the names are "N.W,A/x", then "N.W,A", then
        /// the same form built for object. With a blank id the first two names are equal.
        /// </summary>
        public static IEnumerable<string> GetContractNames(Type windowType, string windowId)
        {
            yield return GetContractName(windowType, windowId);
            yield return GetContractName(windowType, null);
            yield return GetContractName(AnyWindowType, null);
        }

        /// <summary>
        /// For a combined flag value, ToString gives the member names joined by commas, as in
        /// "Menu, Toolbar".
        /// </summary>
        static string GetContractName(AllarenAppElementUsage usage)
        {
            return usage == AllarenAppElementUsage.NormalMainWindow ? null : usage.ToString();
        }
        static string GetContractName(Type windowType, string windowId)
        {
            // Only a GuidAttribute declared on the type itself counts, because inherit is false. A
            // non-blank value replaces the full-name and assembly-name form.
            var guidAttr = windowType.GetCustomAttribute<GuidAttribute>(false);
            var contractName = guidAttr != null && !string.IsNullOrWhiteSpace(guidAttr.Value)
                ? guidAttr.Value
                : $"{windowType.FullName},{windowType.Assembly.GetName().Name}";
            // A blank window id adds no "/" suffix, so the name covers the window type as a whole.
            return string.IsNullOrWhiteSpace(windowId)
                ? contractName
                : $"{contractName}/{windowId}";
        }
    }

    /// <summary>
    /// Exports a window group under the default contract name of IAppWindowGroup.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class AllarenAppWindowGroupExportAttribute : ExportAttribute
    {
        public AllarenAppWindowGroupExportAttribute() : base(null, typeof(ELMEVEX.App.Windows.IAppWindowGroup)) { }
    }

    /// <summary>
    /// Each attribute exports the command for one window type and an optional id. Several can sit
    /// on one class to reach several windows.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class AllarenAppWindowCommandExportAttribute : AllarenAppElementExportAttribute
    {
        public AllarenAppWindowCommandExportAttribute() : base(AnyWindowType, null, typeof(Commands.AllarenAppCommand)) { }
        public AllarenAppWindowCommandExportAttribute(Type windowType) : base(windowType, null, typeof(Commands.AllarenAppCommand)) { }
        public AllarenAppWindowCommandExportAttribute(Type windowType, string windowId) : base(windowType, windowId, typeof(Commands.AllarenAppCommand)) { }
    }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class AllarenAppListReportCommandExportAttribute : AllarenAppWindowCommandExportAttribute
    {
        /// <summary>
        /// With no view name, the command goes to every report page.
        /// </summary>
        public AllarenAppListReportCommandExportAttribute()
            : base(typeof(ReportPage)) { }
        /// <summary>
        /// CompanyReportUnitManager is taken as the unit manager.
        /// </summary>
        public AllarenAppListReportCommandExportAttribute(string viewName)
            : this(typeof(CompanyReportUnitManager), viewName) { }
        /// <summary>
        /// The window id comes from ListReportManager, so the export matches only a lookup made
        /// with that same id.
        /// </summary>
        public AllarenAppListReportCommandExportAttribute(Type unitManagerType, string viewName)
            : base(typeof(ReportPage), ListReportManager.GetCommandContractName(unitManagerType, viewName)) { }
    }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class AllarenAppNativeWindowCommandExportAttribute : AllarenAppWindowCommandExportAttribute
    {
        /// <summary>
        /// The view type guid string serves as the window id, giving the name of
        /// NativeViewContainer, then "/", then that string.
        /// </summary>
        public AllarenAppNativeWindowCommandExportAttribute(string viewTypeGuid) : base(typeof(NativeViewContainer), viewTypeGuid) { }
    }
}
