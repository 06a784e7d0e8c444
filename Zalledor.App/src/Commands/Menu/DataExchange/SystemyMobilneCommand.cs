/*
 * Data-exchange menu entry at Order 3. It appears only for the Komornik license version type when
 * the user also holds OgolneSystemyMobilne, and otherwise it is hidden.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.Internal.Enums;
using Zalledor.UI;
using FenraNix.UI;

namespace Zalledor.App.Commands.Menu.DataExchange
{
   [AllarenAppCommandExport]
   sealed class SystemyMobilneCommand : AllarenAppCommand
   {
      public override Guid GroupId => AllarenAppCommandGroupIds.MenuWymianaDanych;
      public override string Caption => Names.SystemyMobilneCommand_Caption_Systemy_mobilne;
      public override object Image => null;
      public override float Order => 3;

      /// <summary>
      /// It derives from AllarenAppCommand rather than ImportExportCommandBase, so no
      /// export-license check applies.
      /// </summary>
      public override IUICommandStatus Status => ApplicationInfo.License.VersionType == LicenseType.Komornik
                                              && UserInfo.HasPermission(eUPRAWNIENIA.OgolneSystemyMobilne)
                                                   ? UICommandStatus.Available
                                                   : UICommandStatus.UnavailableHidden;

      public override void Execute()
      {
         // Opens the "SystemyMobilneD" dialog, passing the number 228350 as its string argument.
         DialogManager.ShowDialog("SystemyMobilneD", 228350.ToString());
      }
   }
}
