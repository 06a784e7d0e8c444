/*
 * Adds, through a MEF export, a link to the host's settings tree under the CRM group and its
 * Urlopy subgroup. The link's target is an allaren dialog URI that carries UrlopSettingsLinkGuid.
 */
using System.ComponentModel.Composition;
using Zalledor.Services.Settings.Interfaces;
using Zalledor.UI;

namespace UrlopPlugin.Settings
{
    [Export(typeof(ICustomSettingsProvider))]
    public class GeneralSettings : ICustomSettingsProvider
    {
        public const string UrlopSettingsLinkGuid = "81A825F5-BF85-430B-A169-1C15065E0279";

        public void Fill(ISettingsContextModel model)
        {
            var crm = model.GetOrAddGroup("CRM");
            var urlopy = crm.GetOrAddGroup("Urlopy");
            // The link opens SettingsDialog, which is exported under UrlopSettingsLinkGuid.
            urlopy.AddLink("Ustawienia procedur", $"allaren://dialog/{UrlopSettingsLinkGuid}");            
        }
    }
}
