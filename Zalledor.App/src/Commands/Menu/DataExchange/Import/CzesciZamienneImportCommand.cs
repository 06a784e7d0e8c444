/*
 * Import-menu entry that opens the "ImportCzZamiennychD" dialog. Beyond the base export-license
 * checks it needs only the SerwisImportFiltrow user permission, with no license-module test of its
 * own.
 */
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.Internal.Enums;
using Zalledor.UI;

namespace Zalledor.App.Commands.Menu.DataExchange.Import
{
   [AllarenAppCommandExport]
   sealed class CzesciZamienneImportCommand : ImportCommandBase
   {
      public override string Caption => Names.CzesciZamienneImportCommand_Caption_Czesci_zamienne;
      protected override bool Available => UserInfo.HasPermission(eUPRAWNIENIA.SerwisImportFiltrow);

      public override void Execute()
      {
         DialogManager.ShowDialog("ImportCzZamiennychD");
      }
   }
}
