/*
 * Import-menu entry that opens the "ImportNormatywowD" dialog. It is shown when the base
 * export-license checks pass, the license reports HasWieloscMagazynow and the user holds
 * ImportNormatywowTowarow; no module setting is checked.
 */
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.Internal.Enums;
using Zalledor.UI;

namespace Zalledor.App.Commands.Menu.DataExchange.Import
{
   [AllarenAppCommandExport]
   sealed class NormatywyTowarowImportCommand : ImportCommandBase
   {
      public override string Caption => Names.NormatywyTowarowImportCommand_Caption_Normatywy_towarow;
      protected override bool Available => ApplicationInfo.License.HasWieloscMagazynow() && UserInfo.HasPermission(eUPRAWNIENIA.ImportNormatywowTowarow);

      public override void Execute()
      {
         DialogManager.ShowDialog("ImportNormatywowD");
      }
   }
}
