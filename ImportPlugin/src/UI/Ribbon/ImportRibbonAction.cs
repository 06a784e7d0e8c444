/*
 * Adds an import command to the Program group of the application ribbon. The command opens the
 * import window as a modal dialog over a new ImportVM. Its status is always enabled, since
 * CanExecute creates the status from true.
 */
using Zalledor.App.Attributes;
using Zalledor.App.Commands;
using Zalledor.UI;
using ImportPlugin.UI.ViewModels;
using System;
using FenraNix.UI;

namespace ImportPlugin.UI.Ribbon
{
    [AllarenAppCommandExport]
    public class ImportRibbonAction : AllarenAppCommandWithAutoRefresh
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.Program;
        public override string Caption => "Importuj obiekty";

        public override object Image => AllarenIcons.ArrowDown;
        public override float Order => 1;

        public override IUICommandStatus Status => CanExecute();

        public static IUICommandStatus CanExecute()
        {
            return UICommandStatus.Create(true);
        }
        public override void Execute()
        {
            var vm = new ImportVM();
            var vdw = AllarenUIManager.CreateDynamicWindow(vm);
            vdw.ShowDialog();
        }
    }
}
