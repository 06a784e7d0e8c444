using System.Linq;
using FenraNix.UI;
using Zalledor.Plugins;
using Zalledor.UI;

namespace Zalledor.Services.Plugins
{
    /// <summary>
    /// The plugins loaded, with their state, told in a message (there is no plugin list screen).
    /// </summary>
    public static class PluginsUIManager
    {
        public static void ShowPluginListDialog()
        {
            var plugins = AllarenPluginManager.Plugins;
            var text = plugins.Count == 0
                ? "No plugins are loaded."
                : string.Join("\n", plugins.Select(x => System.IO.Path.GetFileName(x.StartupAssembly.FileName) + ": " + x.Status + (x.Exception == null ? string.Empty : " (" + x.Exception.Message + ")")));
            AllarenUIManager.ShowMessage(null, UIMessageType.Information, text, "Plugins");
        }
    }
}
