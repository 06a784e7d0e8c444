/*
 * Menu-only help command that returns a result opening a window bound to a new session-list view
 * model, instead of running an action itself.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.UI.Diagnostics;
using FenraNix.UI;

namespace Zalledor.App.Commands.Menu.Help
{
    [AllarenAppCommandExport, AllarenAppCommandExport(AllarenAppElementUsage.Menu)]
    internal class DumpSessionDataCommand : AllarenAppCommand
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.MenuPomoc;
        public override string Caption => Names.DumpSessionDataCommand_Caption;
        /// <summary>
        /// Order 10006 sorts it right after the session-folder command at 10005 in the same group.
        /// </summary>
        public override float Order => 10006f;

        public override IUICommandResult ExecuteWithResult() => UICommand.ShowWindow(new SessionListViewModel());
    }
}
