/*
 * Tools command that runs VACUUM FULL on the database as an operation shown through
 * DbServiceModeUIManager. It is gated by the same employee permission value that the permissions
 * rebuild command also uses.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.Data.DB;
using Zalledor.Data.DB.ServiceMode;
using Zalledor.Internal.Enums;
using Zalledor.Security;
using Zalledor.Services.Database.ServiceMode;
using FenraNix.UI;

namespace Zalledor.App.Commands.Menu.Settings.Tools
{
    [AllarenAppCommandExport]
    internal class RunVacuumFullCommand : AllarenAppCommandWithAutoRefresh
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.MenuNarzedzia;
        public override string Caption => Names.RunVacuumFullCommand_Caption_Wykonaj_Vacuum_Full_na_bazie_danych;
        public override object Image => null;

        public override IUICommandStatus Status => GetStatusFromPermission(ePracownikUprawnienie.PRACOWNIK_UPRAWNIENIE_28_OPCJE_BLOKADY_POPRAWIANIE_BLEDOW, true);


        public override void Execute()
        {
            // In PostgreSQL, VACUUM FULL rewrites each table and holds an exclusive lock on it
            // while doing so. Here it is issued through DbManager.Execute, not on a link of its
            // own.
            DbServiceModeUIManager.ShowDialog(
                new DbServiceModeOperation(Zalledor.ResourcesClasses.Names.VacuumFull,
                    () => DbManager.Execute("VACUUM FULL")));

        }
    }
}
