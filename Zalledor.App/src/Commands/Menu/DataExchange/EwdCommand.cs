/*
 * Adds an entry at Order 4 to the MenuWymianaDanych command group. It is shown only for the
 * Komornik license version type, and when run it asks DialogManager for the "ImportEWDD" dialog.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.UI;
using FenraNix.UI;

namespace Zalledor.App.Commands.Menu.DataExchange
{
   [AllarenAppCommandExport]
   sealed class EwdCommand : AllarenAppCommand
   {
      public override Guid GroupId => AllarenAppCommandGroupIds.MenuWymianaDanych;
      public override string Caption => Names.EwdCommand_Caption_EWD;
      public override object Image => null;
      public override float Order => 4;

      /// <summary>
      /// Any other version type hides the entry instead of disabling it.
      /// </summary>
      public override IUICommandStatus Status => ApplicationInfo.License.VersionType == LicenseType.Komornik
                                                   ? UICommandStatus.Available
                                                   : UICommandStatus.UnavailableHidden;

      public override void Execute()
      {
         DialogManager.ShowDialog("ImportEWDD");
      }
   }
}
