/*
 * Import-menu entry captioned Names.Recipes that opens the "ImportRecepturyD" dialog. It is shown
 * when the base export-license checks pass and the license reports HasReceptury.
 */
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;
using Zalledor.UI;
using FenraNix.UI;

namespace Zalledor.App.Commands.Menu.DataExchange.Import
{
   [AllarenAppCommandExport]
   sealed class RecepturyImportCommand : ImportCommandBase
   {
      public override string Caption => Names.Recipes;
      protected override bool Available => ApplicationInfo.License.HasReceptury();

      public override void Execute()
      {
         DialogManager.ShowDialog("ImportRecepturyD");
      }
   }
}
