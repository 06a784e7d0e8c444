/*
 * Tools command that shows a service-mode dialog running one operation. The operation rebuilds the
 * record permission system of each table whose info implements
 * ITableInfoWithRecordPermissionsSystem. It reports progress for a table just before rebuilding
 * it.
 */
using System;

using System.Linq;
using Zalledor.Attributes;
using Zalledor.Data;
using Zalledor.Data.DB;
using Zalledor.Data.DB.ServiceMode;
using Zalledor.Data.DB.Tables;
using Zalledor.Internal.Enums;
using Zalledor.Security;
using Zalledor.Services.Database.ServiceMode;
using Zalledor.App.Attributes;
using FenraNix.UI.Threading;

namespace Zalledor.App.Commands.Menu.Settings.Tools
{
    [AllarenAppCommandExport]
    internal class RebuildPermissionsSystemsCommand : AllarenAppCommandWithAutoRefresh
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.MenuNarzedzia;
        public override string Caption => Zalledor.App.Resources.Names.RebuildPermissionsSystems;
        public override object Image => null;

        /// <summary>
        /// The service-mode rule and an employee permission value are combined with the | operator
        /// before they are passed to the base helper.
        /// </summary>
        public override FenraNix.UI.IUICommandStatus Status => GetStatusFromPermission(AllarenPermissionRules.ServiceMode | ePracownikUprawnienie.PRACOWNIK_UPRAWNIENIE_28_OPCJE_BLOKADY_POPRAWIANIE_BLEDOW, true);

        public override void Execute()
        {
            var operation = new DbServiceModeOperation(Zalledor.App.Resources.Names.RebuildPermissionsSystems, (ps, token) =>
            {
                // The list is built once with GetInfos(true), so Count stays fixed as the progress
                // total.
                var tables = TableInfoDeclaration.GetInfos(true).OfType<ITableInfoWithRecordPermissionsSystem>().ToList();
                for (var i = 0; i < tables.Count; i++)
                {
                    var tableInfo = tables[i];
                    // ps may be null, hence the ?.Invoke call. It receives the caption with the
                    // table's DType, the total and the zero-based index. With 3 tables the calls
                    // report 0, 1 and 2 of 3, each before that table's rebuild.
                    ps?.Invoke(Zalledor.Data.Resources.Names.DbVersionManager_UpdateRecordsPermissionsSystems_Instalacja_systemu_uprawnien_dla_ + tableInfo.DType.ToString(), tables.Count, i);
                    PermissionManager.GetRecordPermissionSystem(tableInfo.DType).Rebuild();
                }
            });

            DbServiceModeUIManager.ShowDialog(operation);
        }
    }
}
