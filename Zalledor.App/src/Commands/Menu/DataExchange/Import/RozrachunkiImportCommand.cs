/*
 * Import-menu entry captioned Names.Settlements that opens the "ImportRozrachunkiD" dialog. Beyond
 * the base export-license checks it tests only the OgolnyImportDanychZestRozl user permission.
 */
using Zalledor.App.Attributes;
using Zalledor.Internal.Enums;
using Zalledor.ResourcesClasses;
using Zalledor.UI;
using FenraNix.UI;

namespace Zalledor.App.Commands.Menu.DataExchange.Import
{
   [AllarenAppCommandExport]
   sealed class RozrachunkiImportCommand : ImportCommandBase
   {
      public override string Caption => Names.Settlements;
      protected override bool Available => UserInfo.HasPermission(eUPRAWNIENIA.OgolnyImportDanychZestRozl);

      public override void Execute()
      {
         DialogManager.ShowDialog("ImportRozrachunkiD");
      }
   }
}
