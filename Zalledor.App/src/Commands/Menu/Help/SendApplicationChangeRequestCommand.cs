/*
 * Help-menu entry at Order 3 that hands a mailto address to Process.Start, so the system's default
 * mail handler opens a new message to it. No subject or body is added.
 */
using System;
using System.Diagnostics;
using Zalledor.App.Attributes;
using Zalledor.App.Resources;

namespace Zalledor.App.Commands.Menu.Help
{
   [AllarenAppCommandExport]
   [AllarenAppCommandExport(AllarenAppElementUsage.HasServicePermission)]
   sealed class SendApplicationChangeRequestCommand : AllarenAppCommand
   {
      public override Guid GroupId => AllarenAppCommandGroupIds.MenuPomoc;
      public override string Caption => Names.SendApplicationChangeRequestCommand_Caption_Wyslij_sugestie_zmian_do_ZENDELOR;
      public override object Image => null;
      public override float Order => 3;

      public override void Execute()
      {
         Process.Start("mailto:feedback@vendor.example");
      }
   }
}
