/*
 * Import-menu entry that opens the "ImportPlanKontD" dialog. It is shown only when the base
 * export-license checks pass, the license reports HasKH, the KsiegowoscHumanisty module is in use
 * and the user holds OgolneKHImport.
 */
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.Internal.Enums;
using Zalledor.UI;

namespace Zalledor.App.Commands.Menu.DataExchange.Import
{
   [AllarenAppCommandExport]
   sealed class PlanKontImportCommand : ImportCommandBase
   {
      public override string Caption => Names.PlanKontImportCommand_Caption_Plan_kont;

      protected override bool Available => ApplicationInfo.License.HasKH()
                                           && Zalledor.Settings.AllarenSettings.CzyUzywanyModul(eModules.KsiegowoscHumanisty)
                                           && UserInfo.HasPermission(eUPRAWNIENIA.OgolneKHImport);

      public override void Execute()
      {
         DialogManager.ShowDialog("ImportPlanKontD");
      }
   }
}
