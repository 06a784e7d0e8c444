using System;


using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using FenraNix.UI;

namespace Zalledor.App.Commands.Menu.Settings.Tools
{
    [AllarenAppCommandExport]
    internal class RunGcCommand : AllarenAppCommandWithAutoRefresh
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.MenuNarzedzia;
        public override string Caption => Names.RunGcCommand_Caption_Uruchom_Garbage_Collector;
        public override object Image => null;


        public override void Execute()
        {
            // A first collection queues finalizers. Waiting for them lets a second collection
            // reclaim the objects they released. (No full-GC notification is registered, so
            // waiting for one returns at once on .NET and is not implemented on Mono: it is left out.)
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }
    }
}
