/*
 * Adds the search command to the basic group, exported as a command, a menu item and a toolbar
 * button, and bound to Ctrl plus the tilde key. Running it shows AllarenSearchScreen.
 */
using Zalledor.App.Attributes;
using Zalledor.App.Searching;
using Zalledor.UI;
using System;
using FenraNix.UI;

namespace Zalledor.App.Commands.General
{
    [AllarenAppCommandExport]
    [AllarenAppCommandExport(AllarenAppElementUsage.Menu)]
    [AllarenAppCommandExport(AllarenAppElementUsage.Toolbar)]
    internal class ShowSearchScreenCommand : AllarenAppCommand
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.Podstawowe;

        public override string Caption => ResourcesClasses.Names.Search;

        public override object Image => AllarenIcons.Search;

        public override float Order => 0;

        public override UIKey Shortcut => UIKey.Control | UIKey.Oemtilde;

        public override void Execute() => AllarenSearchScreen.Show();
    }
}
