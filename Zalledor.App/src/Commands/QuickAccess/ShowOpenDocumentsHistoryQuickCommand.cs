/*
 * Reuses the open-documents-history command unchanged, only moving it to the quick-access group at
 * order 10 and exporting it both as a normal command and on the dashboard.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.App.Commands.General;

namespace Zalledor.App.Commands.QuickAccess
{
    [AllarenAppCommandExport]
    [AllarenAppCommandExport(AllarenAppElementUsage.Dashboard)]
    class ShowOpenDocumentsHistoryQuickCommand : ShowOpenDocumentsHistoryCommand
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.SzybkiDostep;
        public override float Order => 10;
    }
}
