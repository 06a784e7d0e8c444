/*
 * Puts every derived import command in the MenuImport group at Order 1 unless it overrides Order.
 */
using System;

namespace Zalledor.App.Commands.Menu.DataExchange.Import
{
   abstract class ImportCommandBase : ImportExportCommandBase
   {
      public override Guid GroupId => AllarenAppCommandGroupIds.MenuImport;
      public override float Order => 1;
   }
}
