/*
 * Flag values naming where an app element is used, and the commands the app can be started with.
 * Each usage is a single bit, so usages can be OR-ed together. The element export attribute turns
 * a usage into a contract name with ToString, so renaming a member changes that contract.
 */
using System;

namespace Zalledor.App
{
    [Flags]
    public enum AllarenAppElementUsage
    {
        NormalMainWindow = 0b_0001,
        ReaderMainWindow = 0b_0010,
        AllModulesWindows = 0b_0100,
        Menu = 0b_0000_1000,
        Toolbar = 0b_0001_0000,
        Status = 0b_0010_0000,
        CommandStrip = 0b_0100_0000,
        Debugging = 0b_1000_0000,
        ControlPanel = 0b_0001_0000_0000,
        AccessOption = 0b_0010_0000_0000,
        AlternativeOption = 0b_0100_0000_0000,
        Dashboard = 0b_1000_0000_0000,
        Widget = 0b_0001_0000_0000_0000,
        HasServicePermission = 0b_0010_0000_0000_0000,
    }

    public enum AllarenStartCommand
    {
        /// <summary>
        /// Unknown is zero, the value an unset start command has.
        /// </summary>
        Unknown = 0,
        Standard,
        ReadAdoFilesData,
        Bot,
        UpgradeDb,
        CreateDb,
        CreateEmptyDb,
        CreateVersionFile,
        Rcp,
        CreateReader,
        ReadImg,
        UpdateDatabase,
    }
}
