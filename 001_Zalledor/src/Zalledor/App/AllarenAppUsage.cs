using System;

namespace Zalledor.App
{
    /// <summary>
    /// Each member is a single bit, so usages can be combined.
    /// </summary>
    [Flags]
    public enum AllarenAppElementUsage
    {
        NormalMainWindow = 0b_0001,
        ReaderMainWindow = 0b_0010,
        AllModulesWindows = 0b_0100,
    }

    /// <summary>
    /// Unknown is zero, so an unset value reads as Unknown.
    /// </summary>
    public enum AllarenStartCommand
    {
        Unknown = 0,
        RunApp,
        RunAppReader,
        RunAppBot,
        UpdateDb,
        CreateDb,
        CreateMobileDb,
        GetVersion,
        RunRcp,
    }
}
