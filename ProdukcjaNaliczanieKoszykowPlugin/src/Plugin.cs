using Zalledor.Plugins.Interfaces;

namespace ProdukcjaNaliczanieKoszykowPlugin
{
    /// <summary>
    /// The plug-in's entry; its basket items are found by MEF.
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
