/*
 * Import-menu entry that opens the "ImportHistoriaSprzedazyD" dialog.
 */
using System.IO;
using System.Windows.Forms;
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.UI;

namespace Zalledor.App.Commands.Menu.DataExchange.Import
{
   [AllarenAppCommandExport]
   sealed class HistoriaSprzedazyImportCommand : ImportCommandBase
   {
      public override string Caption => Names.HistoriaSprzedazyImportCommand_Caption_Historia_sprzedazy;

      /// <summary>
      /// Shown only while serwisowa.inst exists in the startup folder, rechecked on every read,
      /// plus the base export-license checks; no license module or permission is tested.
      /// </summary>
      protected override bool Available => File.Exists(Path.Combine(Application.StartupPath, "serwisowa.inst"));

      public override void Execute()
      {
         DialogManager.ShowDialog("ImportHistoriaSprzedazyD");
      }
   }
}
