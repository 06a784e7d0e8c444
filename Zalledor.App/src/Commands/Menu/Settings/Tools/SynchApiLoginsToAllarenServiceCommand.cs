/*
 * Tools command that chains a background synchronisation of API logins with a success message
 * giving the counts it returns.
 */
using System;

using Zalledor.Attributes;
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.Services.LoginServices;
using FenraNix.UI;

namespace Zalledor.App.Commands.Menu.Settings.Tools
{
    [AllarenAppCommandExport]
    internal class SynchApiLoginsToAllarenServiceCommand : AllarenAppCommandWithAutoRefresh
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.MenuNarzedzia;
        public override string Caption => Names.SynchApiLoginsToAllarenServiceCommand_Caption;
        public override object Image => null;

        public override IUICommandResult ExecuteWithResult()
        {
            // added and removed start at 0 and are captured by both lambdas. The background action
            // writes them from the tuple returned by SynchronizeAsync, and the message lambda
            // reads them, so the counts shown depend on that action having finished first.
            var added = 0;
            var removed = 0;
            return UICommand.Then(
                UIBackgroundAction.Create(Caption, async () => (added, removed) = await AllarenApiLoginSynchManager.SynchronizeAsync()),
                () => UICommand.Message(UIMessageType.Success, Names.SynchApiLoginsToAllarenServiceCommand_DoneF.ErrorSafeFormat(added, removed))
            );
        }
    }
}
