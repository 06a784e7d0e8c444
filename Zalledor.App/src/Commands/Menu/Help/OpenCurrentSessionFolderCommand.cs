/*
 * Menu-only help command that passes the session directory path from ApplicationInfo.Folders to
 * Process.Start, so the operating system opens that folder.
 */
using System;
using System.Diagnostics;
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using static Zalledor.ApplicationInfo;

namespace Zalledor.App.Commands.Menu.Help
{
    [AllarenAppCommandExport, AllarenAppCommandExport(AllarenAppElementUsage.Menu)]
    internal class OpenCurrentSessionFolderCommand : AllarenAppCommand
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.MenuPomoc;
        public override string Caption => Names.OpenCurrentSessionFolderCommand_Caption;
        /// <summary>
        /// Order 10005 places it just before the session dump command at 10006.
        /// </summary>
        public override float Order => 10005f;

        public override void Execute() => Process.Start(Folders.SessionDirectory);
    }
}
