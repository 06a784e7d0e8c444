/*
 * Holds dialog name constants whose values come from nameof. Renaming a constant therefore also
 * changes the string it carries.
 */
namespace Zalledor.UI
{
    /// <summary>
    /// Names of the dialogs the app opens through <see cref="DialogManager"/>.
    /// </summary>
    public static class ViewName
    {
        /// <summary>
        /// Each value equals its identifier, so ExportKontrahenciD holds the text
        /// "ExportKontrahenciD".
        /// </summary>
        public const string ExportKontrahenciD = nameof(ExportKontrahenciD);
        public const string ExportTowaryD = nameof(ExportTowaryD);
        public const string ImportObiektowD = nameof(ImportObiektowD);
        public const string ImportTowarPowiazanyD = nameof(ImportTowarPowiazanyD);
        public const string ImportTowaryD = nameof(ImportTowaryD);
        public const string ImportWartosciDowD = nameof(ImportWartosciDowD);
        public const string ImportZamiennikiD = nameof(ImportZamiennikiD);
        public const string PHExportDoKHExt = nameof(PHExportDoKHExt);
        public const string PluginsCheckD = nameof(PluginsCheckD);
        public const string THExportDoKHExt = nameof(THExportDoKHExt);
        public const string WydrukZSzablonu = nameof(WydrukZSzablonu);
        public const string ZalogowaniUzytkownicyD = nameof(ZalogowaniUzytkownicyD);
        public const string ZmianaHaslaPracownika = nameof(ZmianaHaslaPracownika);
    }
}
