/*
 * A dialog that lists the loaded plugins and opens the settings of the focused one.
 * PluginListViewModel takes a snapshot of AllarenPluginManager.Plugins as PluginRow objects when
 * it is created. The list's focused row is bound to FocusedPlugin, and the Settings command acts
 * on that row, with CanSettings deciding whether it is enabled.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components;
using Zalledor.Plugins;
using Zalledor.Plugins.Interfaces;
using Zalledor.UI;

namespace Zalledor.Services.Plugins
{
    /// <summary>
    /// The plugins loaded, with their state, in a list window whose Settings opens the settings of
    /// the plugin picked.
    /// </summary>
    public static class PluginsUIManager
    {
        public static void ShowPluginListDialog() => AllarenUIManager.ShowViewDialog<PluginListViewModel>();
    }

    [UIWindow(UIWindowType.Dialog)]
    [UIController]
    public class PluginListViewModel : BindableObjectBase
    {
        private PluginRow _focusedPlugin;

        [UIList(ShowMenu = false, FocusedRowProperty = nameof(FocusedPlugin))]
        public IList<PluginRow> Plugins { get; } = AllarenPluginManager.Plugins.Select(x => new PluginRow(x)).ToList();

        [Browsable(false)]
        public PluginRow FocusedPlugin
        {
            get => _focusedPlugin;
            set
            {
                _focusedPlugin = value;
                // The change is raised with an empty name rather than this property's name, so it
                // is not tied to FocusedPlugin alone.
                CallPropertyChanged("");
            }
        }

        /// <summary>
        /// The list opens on its first row.
        /// </summary>
        public PluginListViewModel() => _focusedPlugin = Plugins.FirstOrDefault();

        [UICommand]
        public void Settings() => FocusedPlugin?.Settings?.ShowSettings();
        public bool CanSettings() => FocusedPlugin?.Settings != null;

        public override string ToString() => "Plugins";

        public class PluginRow
        {
            [Browsable(false)]
            public IPluginSettings Settings { get; }

            [UIListColumn(0)]
            public string Name { get; }
            [UIListColumn(1)]
            public string Status { get; }

            public PluginRow(AllarenPlugin plugin)
            {
                Name = System.IO.Path.GetFileName(plugin.StartupAssembly.FileName);
                Status = plugin.Status + (plugin.Exception == null ? string.Empty : " (" + plugin.Exception.Message + ")");
                // Only a loaded plugin offers settings, through the first of its entries that
                // implements IPluginSettings. Any other row has none, so CanSettings is false for
                // it.
                if (plugin.Status == AllarenPluginStatus.Loaded)
                    Settings = plugin.Entries.OfType<IPluginSettings>().FirstOrDefault();
            }
        }
    }
}
