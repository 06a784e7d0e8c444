/*
 * Help-menu entry that overrides ExecuteWithResult instead of Execute. It opens a
 * RegisterDatabaseViewModel window through UICommand.ShowWindow and returns that call's result to
 * the caller.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.App.Core.Resources;
using Zalledor.Data.DB;
using Zalledor.Services.Settings.ViewModels;
using FenraNix.UI;

namespace Zalledor.App.Commands.Menu.Help
{
    [AllarenAppCommandExport]
    sealed class RegisterDatabaseCommand : AllarenAppCommand
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.MenuPomoc;
        public override string Caption => Models.RegisterDatabaseCommand_Caption_Rejestracja_bazy_danych;
        public override object Image => null;
        public override float Order => 1;

        /// <summary>
        /// The flag given to CreateAbsolute is true whenever DbInfoManger.RegisterStatus differs
        /// from Registered, and false once the database is Registered.
        /// </summary>
        public override IUICommandStatus Status => UICommandStatus.CreateAbsolute(DbInfoManger.RegisterStatus != DbRegisterStatus.Registered);

        public override IUICommandResult ExecuteWithResult()
        {
            return UICommand.ShowWindow(new RegisterDatabaseViewModel());
        }
    }
}
