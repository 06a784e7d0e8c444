/*
 * Plugin entry point whose load and unload hooks do nothing; its settings action opens the import
 * procedure designer dialog through Settings.
 */
using Zalledor.Plugins.Interfaces;
using ImportPlugin.UI.ViewModels.ProcedureDesigner;
using FenraNix.UI;

namespace ImportPlugin
{
    public class Plugin : IPlugin, IPluginSettings
    {
        #region IPlugin Members

        public void Load()
        {
        }

        public void Unload()
        {
        }

        #endregion

        #region IPluginSettings Members

        public void ShowSettings()
        {
            Settings.ShowProceduresDesigner();
        }

        #endregion
    }
}
