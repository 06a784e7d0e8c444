/*
 * Developer-only command that opens the skin editor view by handing its view-model type to
 * AllarenUIManager.ShowUniqueView.
 */
using Zalledor.UI.DV;
using Zalledor.App.Attributes;
using Zalledor.UI;
using System;
using FenraNix.UI;

namespace Zalledor.App.Commands.Developers
{
    /// <summary>
    /// Exported twice, once with the default usage and once for AllarenAppElementUsage.Debugging,
    /// so the command is registered under both.
    /// </summary>
    [AllarenAppCommandExport]
    [AllarenAppCommandExport(AllarenAppElementUsage.Debugging)]
    class ShowDevExpressSkinEditorCommand : AllarenAppCommand
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.Programisci;
        public override string Caption => "DevExpress Skins";
        /// <summary>
        /// Enablement comes from the base class's developer check; nothing in this class decides
        /// it.
        /// </summary>
        public override IUICommandStatus Status => base.GetStatusForAllarenDevelopers();

        public override void Execute() =>
            AllarenUIManager.ShowUniqueView<DvSkinsEditorViewModel>();
    }
}
