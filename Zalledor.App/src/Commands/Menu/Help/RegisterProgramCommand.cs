/*
 * Help-menu entry at Order 1, exported also for HasServicePermission usage, that runs
 * AllarenLicenseUIManager.Register with false as its argument. Its Status is inherited unchanged
 * from AllarenAppCommand.
 */
using Zalledor.App.Attributes;
using Zalledor.App.Registration;
using Zalledor.ResourcesClasses;
using System;

namespace Zalledor.App.Commands.Menu.Help
{
   [AllarenAppCommandExport]
   [AllarenAppCommandExport(AllarenAppElementUsage.HasServicePermission)]
   sealed class RegisterProgramCommand : AllarenAppCommand
   {
      public override Guid GroupId => AllarenAppCommandGroupIds.MenuPomoc;
      public override string Caption => Names.Registration;
      public override object Image => null;
      public override float Order => 1;

      public override void Execute()
      {
         AllarenLicenseUIManager.Register(false);
      }
   }
}
