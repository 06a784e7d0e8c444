/*
 * Offers a diagnostics command that forces a full garbage collection and then waits for pending
 * finalizers.
 */
using Zalledor.App.Attributes;
using System;
using FenraNix.ComponentModel;
using FenraNix.UI;
using FenraNix.UI.Annotations;

namespace Zalledor.App.Commands.Diagnostics
{
    [AllarenAppCommandExport]
    [AllarenAppCommandExport(AllarenAppElementUsage.Toolbar)]
    internal class GarbageCollectorCommand : AllarenAppCommandWithAutoRefresh
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.Diagnostyka;

        public override string Caption => Resources.Names.RebuildTablesCommand_Caption_Garbage_Collector;

        public override IUICommandStatus Status => GetStatusForAllarenService();

        public override void Execute()
        {
            // Collects generation 2 and all younger generations, blocking and compacting. Objects
            // freed only by finalizers that run during the wait stay in memory until a later
            // collection.
            GC.Collect(2, GCCollectionMode.Forced, true, true);
            GC.WaitForPendingFinalizers();
        }
    }
}
