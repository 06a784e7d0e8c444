/*
 * Settings command that opens the service list dialog through ServicesUIManager and keeps the base
 * default status.
 */
using System;


using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;
using Zalledor.Services.Services;

namespace Zalledor.App.Commands.Menu.Settings
{
    [AllarenAppCommandExport]
    internal class ShowLocalServicesCommand : AllarenAppCommand
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.MenuUstawienia;
        public override string Caption => Names.LocalServices;
        public override object Image => null;
        /// <summary>
        /// The int literal 5 is widened to float. It places the command between plugins at 4 and
        /// exchange rates at 6.
        /// </summary>
        public override float Order => 5;

        public override void Execute() => ServicesUIManager.ShowServiceListDialog();
    }
}
