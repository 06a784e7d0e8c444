/*
 * Help-menu entry at Order 5 that starts Remhelp.exe from the adds subfolder of the program
 * folder. The path is built from Application.StartupPath, so it does not depend on the current
 * working directory.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;

namespace Zalledor.App.Commands.Menu.Help
{
   [AllarenAppCommandExport]
   [AllarenAppCommandExport(AllarenAppElementUsage.HasServicePermission)]
   sealed class RunRemoteHelpCommand : AllarenAppCommand
   {
      public override Guid GroupId => AllarenAppCommandGroupIds.MenuPomoc;
      public override string Caption => Names.RemoteHelp;
      public override object Image => null;
      public override float Order => 5;

      public override void Execute()
      {
         Process.Start(Path.Combine(Application.StartupPath, "adds", "Remhelp.exe"));
      }
   }
}
