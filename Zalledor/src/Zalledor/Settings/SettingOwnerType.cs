namespace Zalledor.Settings
{
    /// <summary>
    /// Whose a setting is. A location without an owner id takes it from the type: the user's
    /// (User, Def, ViewDynamic, ApplicationLocation), the company's (Corporate), this machine's
    /// (Server, ZalledorAPP) or none, shared by all (Global, Program). Custom and
    /// ApplicationStartupUserLocation name their owner id.
    /// </summary>
    public enum SettingOwnerType
    {
        Global,
        Program,
        Corporate,
        User,
        Server,
        ZalledorAPP,
        ViewDynamic,
        Def,
        Custom,
        ApplicationLocation,
        ApplicationStartupUserLocation
    }

    public enum SettingCompression
    {
        None,
        GZip
    }

    /// <summary>
    /// Whether a written value is also kept in memory for later reads.
    /// </summary>
    public enum SettingCache
    {
        None,
        Memory
    }
}
