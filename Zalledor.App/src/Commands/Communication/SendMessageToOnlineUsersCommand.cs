/*
 * An exported command in the communication group that opens the dialog named "SendBroadcastMsgD".
 * Its availability comes from the WlaczenieProgramu permission.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.Internal.Enums;
using Zalledor.UI;
using FenraNix.UI;

namespace Zalledor.App.Commands.Communication
{
    [AllarenAppCommandExport]
    class SendMessageToOnlineUsersCommand : AllarenAppCommandWithAutoRefresh
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.Komunikacja;
        public override string Caption => Zalledor.ResourcesClasses.Names.SendMessage;
        public override object Image => AllarenIcons.Message;
        /// <summary>
        /// Order 2 places it after the order-1 commands of the same group.
        /// </summary>
        public override float Order => 2;

        /// <summary>
        /// The status is derived from the permission on each read, not stored.
        /// </summary>
        public override IUICommandStatus Status => GetStatusFromPermission(ePracownikUprawnienie.WlaczenieProgramu);
        public override void Execute() => DialogManager.ShowDialog("SendBroadcastMsgD");
    }
}
