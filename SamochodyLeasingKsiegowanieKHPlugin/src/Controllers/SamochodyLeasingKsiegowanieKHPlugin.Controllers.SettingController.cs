/*
 * Applies the edited settings by making the dialog's model the shared plugin settings.
 */
using Zalledor.UI.Controllers;
using SamochodyLeasingKsiegowanieKHPlugin.VM;

namespace SamochodyLeasingKsiegowanieKHPlugin.Controllers
{
    public class SettingController : AllarenController<SettingsVM>
    {
        protected override void OnApply(SettingsVM model)
        {
            PluginSettings.PluginSetting = model;
        }
    }
}
