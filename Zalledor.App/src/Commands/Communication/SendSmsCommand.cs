/*
 * An exported command in the communication group that opens the dialog named "SMSyD". It is
 * allowed only as far as the TrybKonsoli permission grants.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.Internal.Enums;
using Zalledor.UI;
using FenraNix.UI;

namespace Zalledor.App.Commands.Communication
{
    [AllarenAppCommandExport]
    class SendSmsCommand : AllarenAppCommandWithAutoRefresh
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.Komunikacja;
        public override string Caption => Zalledor.ResourcesClasses.Names.SendSMS;
        public override object Image => AllarenIcons.Phone;
        /// <summary>
        /// SendEmailCommand in the same group also has Order 1.
        /// </summary>
        public override float Order => 1;

        /// <summary>
        /// The status is recomputed from the permission each time it is read.
        /// </summary>
        public override IUICommandStatus Status => GetStatusFromPermission(ePracownikUprawnienie.TrybKonsoli);
        public override void Execute() => DialogManager.ShowDialog("SMSyD");
    }
}
