/*
 * Import-menu entry captioned Names.Employees that opens the "ImportPracownicyD" dialog. It is
 * shown when the base export-license checks pass, the license reports HasPracownicy and the
 * Pracownicy module is in use; no permission is tested.
 */
using Zalledor.App.Attributes;
using Zalledor.Internal.Enums;
using Zalledor.ResourcesClasses;
using Zalledor.UI;

namespace Zalledor.App.Commands.Menu.DataExchange.Import
{
   [AllarenAppCommandExport]
   sealed class PracownicyImportCommand : ImportCommandBase
   {
      public override string Caption => Names.Employees;

      protected override bool Available => ApplicationInfo.License.HasPracownicy()
                                           && Zalledor.Settings.AllarenSettings.CzyUzywanyModul(eModules.Pracownicy);

      public override void Execute()
      {
         DialogManager.ShowDialog("ImportPracownicyD");
      }
   }
}
