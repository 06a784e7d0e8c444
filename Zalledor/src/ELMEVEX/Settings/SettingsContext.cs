namespace ELMEVEX.Settings
{
    /// <summary>
    /// Named values of a window or desktop kept together and saved at once; DbSettingsContext
    /// keeps them in the database settings.
    /// </summary>
    public abstract class SettingsContext
    {
        public abstract object this[string settingName] { get; set; }
        public abstract T TryGetValueDefault<T>(string settingName, T defaultValue = default(T));
        public abstract void Save();
    }
}
