/*
 * Adds an import menu command that opens the dialog named ImportStrukturKonstrukcyjnychD, offered
 * only when a licence, module and permission check all pass.
 */
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.Internal.Enums;
using Zalledor.UI;

namespace Zalledor.App.Commands.Menu.DataExchange.Import
{
   [AllarenAppCommandExport]
   sealed class StrukturtKonstrukcyjneImportCommand : ImportCommandBase
   {
      public override string Caption => Names.StrukturtKonstrukcyjneImportCommand_Caption_Struktury_konstrukcyjne;

      /// <summary>
      /// All three checks must hold, and &amp;&amp; stops at the first false one, so the module
      /// setting and the permission are only queried after the licence check passes.
      /// </summary>
      protected override bool Available => ApplicationInfo.License.HasProdukcjaMRP()
                                           && Zalledor.Settings.AllarenSettings.CzyUzywanyModul(eModules.PlanowanieProdukcjiMRP)
                                           && UserInfo.HasPermission(eUPRAWNIENIA.ImportStrukturKonstrukcyjnych);

      public override void Execute()
      {
         DialogManager.ShowDialog("ImportStrukturKonstrukcyjnychD");
      }
   }
}
