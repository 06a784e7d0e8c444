/*
 * Supplies fixed desktop ids and locates each desktop's default layout file. The id table is
 * picked once, when the type is initialised, from the app mode: one id in Reader mode, nine
 * otherwise. That count also bounds the desktop index. Ids for module windows are derived from a
 * desktop id and the module window id.
 */
using System;
using System.IO;
using ELMEVEX.IO;
using Zalledor.ResourcesClasses;

namespace Zalledor.App.Windows
{
    public static class AllarenAppDesktopInfo
    {
        /// <summary>
        /// Evaluated once at type initialisation; a later mode change does not swap the table.
        /// </summary>
        private static readonly Guid[] s_desktopsIds = ApplicationInfo.AllarenAppMode == AllarenAppMode.Reader ? new[]
        {
            new Guid("E9BFED68-A21A-4DB1-8FC4-7BDA5F8B5BAA"),
        }:new[]
        {
            new Guid("7EC5A9E2-BD54-4F9C-B65A-7A03D70B637A"),
            new Guid("5C085BDA-AED0-478C-AAA4-C18321C1CB2D"),
            new Guid("A3397B3A-390E-4B26-9684-EBEBAB4656FF"),
            new Guid("7029408E-BB84-45CF-A57A-84BCF6E10083"),
            new Guid("7F9C670B-AB91-46DD-B4EF-2DDF7AE65C7F"),
            new Guid("91A1961E-7550-4554-88CE-AA56EB285F7C"),
            new Guid("E0EE364A-75A3-4788-8071-257A61CC544B"),
            new Guid("F3C41CE4-74AE-4255-9DB4-6676DA118C1E"),
            new Guid("098E25E1-E9C4-4110-AB5D-6CABF3C569F5"),
        };

        public static readonly Guid ReaderModeMRPUserDesktopID = new Guid("2C1C1C08-A7FA-4C55-B2CC-158BD29DC127");
        public static readonly Guid ReaderModeBigSimulationUserDesktopID = new Guid("2523E140-18C9-4889-BF8C-E264BB6A1D6A");
        public static readonly Guid ReaderModeTowarUserDesktopID = new Guid("8E971B37-CF57-49FC-8518-6BACCBDC7229");
        public static readonly Guid ReaderModeWydanieUserDesktopID = new Guid("D300D58A-41CF-45A2-A67B-EB52DB5C0F84");

        public static Guid PrimaryDesktopId => s_desktopsIds[0];
        public static Int32 MaximumDesktopCount => s_desktopsIds.Length;

        /// <summary>
        /// The index is checked against MaximumDesktopCount first, so in Reader mode only 0 is
        /// accepted. A null or empty module window id returns the plain desktop id. Otherwise the
        /// module window id's 32-hex-digit "N" form is combined with the desktop id by CreateGuid.
        /// </summary>
        public static Guid GetDesktopId(Int32 desktopIndex = 0, Guid? moduleWindowId = null)
        {
            AllarenGuard.ArgumentIndexInRange(desktopIndex, nameof(desktopIndex), MaximumDesktopCount);

            var default_uiid = s_desktopsIds[desktopIndex];
            if (moduleWindowId != null && moduleWindowId != Guid.Empty)
                return AllarenDataHelper.CreateGuid(default_uiid, moduleWindowId.Value.ToString("N"));

            return default_uiid;
        }
        /// <summary>
        /// Returns null when no default layout file exists, so callers must handle a missing
        /// default.
        /// </summary>
        public static IStateReader GetDesktopDefaultStateReader(Guid desktopId)
        {
            var fn = GetDesktopDefaultStateFileName(desktopId);
            if (!File.Exists(fn))
                return null;

            return new LocalStateStore(fn);
        }
        /// <summary>
        /// The file of the desktop's default layout.
        /// </summary>
        public static string GetDesktopDefaultStateFileName(Guid desktopId) => Path.Combine(ApplicationInfo.Folders.LayoutsDirectory, $"desktop_{desktopId:N}.json");
    }
}
