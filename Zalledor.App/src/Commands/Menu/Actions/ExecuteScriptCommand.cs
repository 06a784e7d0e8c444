/*
 * Actions-menu command that opens the global script execution dialog through ScriptManager. Its
 * Status comes from the PracownikUprawnienie permission through the base GetStatusFromPermission
 * helper, so users without it cannot run scripts from here.
 */
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.Internal.Enums;
using Zalledor.Services.Scripts;
using Zalledor.UI;
using FenraNix.UI;

namespace Zalledor.App.Commands.Menu.Actions
{
    [AllarenAppCommandExport]
    internal class ExecuteScriptCommand : AllarenAppCommand
    {
        public override System.Guid GroupId => AllarenAppCommandGroupIds.MenuDzialania;
        public override string Caption => Names.ExecuteScriptCommand_Caption_Wykonaj_skrypy;
        public override object Image => null;
        public override float Order => 3;
        public override IUICommandStatus Status => base.GetStatusFromPermission(ePracownikUprawnienie.PracownikUprawnienie, true);

        public override void Execute()
        {
            ScriptManager.ShowExecuteGlobalScriptDialog();
        }
    }
}
