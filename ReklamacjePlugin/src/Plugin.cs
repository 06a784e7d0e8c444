using Zalledor.Plugins.Interfaces;

namespace ReklamacjePlugin
{
    /// <summary>
    /// Load and Unload are empty; the plugin's parts are used through its view models.
    /// </summary>
    public class Plugin : IPlugin
    {
        public void Load()
        {
        }

        public void Unload()
        {
        }
    }
}
