/*
 * Account-menu command with no image that opens an AllarenLiteAccessVM view. Its Status comes from
 * the AllarenLiteDostep permission through the base GetStatusFromPermission helper, so
 * availability follows the user's rights.
 */
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.Internal.Enums;
using Zalledor.Services.Lite;
using Zalledor.UI;
using System;
using FenraNix.UI;

namespace Zalledor.App.Commands.Menu.Account
{
    [AllarenAppCommandExport]
    internal class AllarenLiteAccessCommand : AllarenAppCommand
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.MenuKonto;
        public override string Caption => Names.AllarenLiteAccessCommand_Caption_Dostep_do_Allaren_Lite;
        public override object Image => null;
        public override float Order => 4;
        public override IUICommandStatus Status => base.GetStatusFromPermission(ePracownikUprawnienie.AllarenLiteDostep, true);

        public override void Execute()
        {
            AllarenUIManager.ShowView(new AllarenLiteAccessVM());
        }
    }
}
