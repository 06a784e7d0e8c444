/*
 * An exported command in the communication group that creates a new mail item through the
 * ICZdarzenia controller and opens it as a record. It has no Status override, unlike the SMS and
 * broadcast commands.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.Data.DB;
using Zalledor.Logic;
using Zalledor.Logic.Controllers.CRM;
using Zalledor.Logic.DTO.CRM;
using Zalledor.UI;

namespace Zalledor.App.Commands.Communication
{
    [AllarenAppCommandExport]
    class SendEmailCommand : AllarenAppCommand
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.Komunikacja;
        public override string Caption => Zalledor.ResourcesClasses.Names.SendEmail;
        public override object Image => AllarenIcons.Mail;
        public override float Order => 1;

        public override void Execute()
        {
            // UtworzBezZapisu is set on the DTO; the returned item's DataType and ID identify the
            // record that is then shown.
            var item = ControllerService.GetController<ICZdarzenia>().DodajMail(new ZdarzenieMailNowyDTO { UtworzBezZapisu = true });
            AllarenUIManager.ShowRecord(new RecordInfo(item.DataType, item.ID));
        }
    }
}
