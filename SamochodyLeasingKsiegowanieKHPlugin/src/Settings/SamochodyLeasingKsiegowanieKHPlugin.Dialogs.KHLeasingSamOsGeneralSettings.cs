/*
 * Adds a link to the "Księga Handlowa" settings group whose dialog address carries LinkGuid.
 */
using Zalledor.Services.Settings.Interfaces;
using System.ComponentModel.Composition;

namespace SamochodyLeasingKsiegowanieKHPlugin.Settings
{
    [Export(typeof(ICustomSettingsProvider))]
    public class KHLeasingSamOsGeneralSettings : ICustomSettingsProvider
    {
        /// <summary>
        /// SettingsDialog exports itself under this same constant, which is how the link reaches
        /// that dialog.
        /// </summary>
        public const string LinkGuid = "26EB1373-9BCB-4377-9374-5B3F888C05D4";

        public void Fill(ISettingsContextModel model)
        {
            var khGroup = model.GetOrAddGroup("Księga Handlowa");
            khGroup.AddLink("Księgowanie - Samochody osobowe", $"allaren://dialog/{LinkGuid}");
        }
    }
}
