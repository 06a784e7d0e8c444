/*
 * Shared base for export commands that puts each one in the MenuExport group with Order 0 unless a
 * subclass overrides them.
 */
using Zalledor.App.Attributes;
using System;

namespace Zalledor.App.Commands.Menu.DataExchange.Export
{
    internal abstract class ExportCommandBase : ImportExportCommandBase
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.MenuExport;
        public override float Order => 0;
    }
}
