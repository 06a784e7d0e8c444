/*
 * Help-menu entry placed at Order 10004, after every other help entry in this set, that only calls
 * AllarenExceptionHandler.RegisterDumpCollector. Its Status and Image come from the base class.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.App.Resources;

namespace Zalledor.App.Commands.Menu.Help
{
   [AllarenAppCommandExport]
   [AllarenAppCommandExport(AllarenAppElementUsage.HasServicePermission)]
   sealed class RegisterDumpCollectorCommand : AllarenAppCommand
   {
      public override Guid GroupId => AllarenAppCommandGroupIds.MenuPomoc;
      public override string Caption => Names.RegisterDumpCollectorCommand_Caption;
      public override float Order => 10004;

      public override void Execute()
      {
         AllarenExceptionHandler.RegisterDumpCollector();
      }
   }
}
