/*
 * Adds a Diagnostics command that opens the view model designer through
 * DesignViewModelManager.ShowDesignerUsingJson, with its availability taken from the base service
 * status check.
 */
using Zalledor.App.Attributes;
using Zalledor.UI.ViewModels;
using System;
using FenraNix.UI;

namespace Zalledor.App.Commands.Diagnostics
{
    /// <summary>
    /// Shown only in the normal menu, not the debugging usage.
    /// </summary>
    [AllarenAppCommandExport]
    class ShowViewModelDesignerCommand : AllarenAppCommandWithAutoRefresh
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.Diagnostyka;
        public override string Caption => "View Model Designer";
        public override object Image => Zalledor.UI.AllarenIcons.WindowEdit;
        public override IUICommandStatus Status => base.GetStatusForAllarenService();

        /// <summary>
        /// Execute takes no input and returns nothing, so all behavior lives in the designer
        /// manager call.
        /// </summary>
        public override void Execute()
            => DesignViewModelManager.ShowDesignerUsingJson();
    }
}
