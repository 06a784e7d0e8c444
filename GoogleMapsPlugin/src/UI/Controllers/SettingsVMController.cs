/*
 * Saves the edited options when the settings window is applied; a null model is ignored.
 */
using Zalledor.UI.Controllers;
using GoogleMapsPlugin.UI.ViewModels;
using FenraNix.UI;
using FenraNix.UI.Annotations;

namespace GoogleMapsPlugin.UI.Controllers
{
    public class SettingsVMController : AllarenController<SettingsVM>
    {
        protected override void OnApply(SettingsVM model)
        {
            if (model == null)
                return;
            PluginSettings.MainSettings = model;
        }
    }
}
