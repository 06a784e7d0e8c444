/*
 * Shows the open-documents history menu anchored to the ribbon link that was pressed last. It
 * passes that link rectangle's left edge and bottom edge, so the menu's position follows the link
 * rather than the mouse.
 */
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.UI;
using Zalledor.UI.Unmanaged;
using System;
using FenraNix.UI.WinForms.Controls.Ribbons;

namespace Zalledor.App.Commands.General
{
    [AllarenAppCommandExport]
    [AllarenAppCommandExport(AllarenAppElementUsage.AlternativeOption)]
    internal class ShowOpenDocumentsHistoryCommand : AllarenAppCommand
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.Podstawowe;
        public override string Caption => ResourcesClasses.Names.History;
        public override object Image => AllarenIcons.ViewHistory;
        public override float Order => 1;

        public override void Execute()
        {
            var location = AppRibbonHelper.LastPressedRibbonLinkRectangle;
            MOpenDocumentsHistoryHelper.ShowOpenDocumentsHistoryMenu(location.Left, location.Bottom);
        }
    }
}
