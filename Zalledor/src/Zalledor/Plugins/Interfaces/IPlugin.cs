namespace Zalledor.Plugins.Interfaces
{
    /// <summary>
    /// The entry class of a plugin assembly; its exports are found by MEF.
    /// </summary>
    public interface IPlugin
    {
        void Load();
        void Unload();
    }

    /// <summary>
    /// A plugin with a settings window.
    /// </summary>
    public interface IPluginSettings
    {
        void ShowSettings();
    }
}
