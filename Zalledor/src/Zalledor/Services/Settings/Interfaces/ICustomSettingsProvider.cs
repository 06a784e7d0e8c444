namespace Zalledor.Services.Settings.Interfaces
{
    /// <summary>
    /// Adds entries (groups and links) to the settings tree; exported by plug-ins.
    /// </summary>
    public interface ICustomSettingsProvider
    {
        void Fill(ISettingsContextModel model);
    }

    /// <summary>
    /// A level of the settings tree.
    /// </summary>
    public interface ISettingsContextModel
    {
        /// <summary>
        /// The group of that caption, added when missing.
        /// </summary>
        ISettingsContextGroupModel GetOrAddGroup(string caption);
    }

    public interface ISettingsContextGroupModel : ISettingsContextModel
    {
        /// <summary>
        /// A link (e.g. "allaren://dialog/{guid}") shown under the caption.
        /// </summary>
        void AddLink(string caption, string url);
    }
}
