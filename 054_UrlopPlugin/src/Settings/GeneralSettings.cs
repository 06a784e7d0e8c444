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
            // The dialog id in the link matches UrlopSettingsLinkGuid; change them together.
            urlopy.AddLink("Ustawienia procedur", "allaren://dialog/81A825F5-BF85-430B-A169-1C15065E0279");            
        }
    }
}
