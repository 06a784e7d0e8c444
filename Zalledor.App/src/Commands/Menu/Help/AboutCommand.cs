/*
 * Help-menu command, first in its group with order 0, that builds an about screen and shows it as
 * the main window's application button content.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.App.Windows.Internal;

namespace Zalledor.App.Commands.Menu.Help
{
    [AllarenAppCommandExport, AllarenAppCommandExport(AllarenAppElementUsage.Menu | AllarenAppElementUsage.Toolbar)]
    internal class AboutCommand : AllarenAppCommand
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.MenuPomoc;
        public override string Caption => Names.AboutCommand_Caption_O_programie;
        public override object Image => null;
        public override float Order => 0f;

        public override void Execute()
        {
            // A new screen instance is built on every run rather than kept and reused.
            var about = new AboutScreen();
            MainWindow.ShowApplicationButtonContent(about);
        }
    }
}
