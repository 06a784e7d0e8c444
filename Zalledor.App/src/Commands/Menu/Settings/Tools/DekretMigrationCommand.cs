/*
 * Tools command that copies rows from cfi.tb_predekrety, joined to tg_transakcje, into
 * tb_predekret. It first asks information_schema whether the source table exists and stops with a
 * warning if it does not, or if the query returns no rows. Each row is inserted on its own inside
 * a progress display, with a few values rewritten on the way. Failures are collected per row
 * instead of stopping the loop. At the end they are shown together as one exception; otherwise a
 * success message appears.
 */
using System;
using System.Text;
using Zalledor.App.Attributes;
using Zalledor.Core;
using Zalledor.Data.DB;
using Zalledor.UI;
using FenraNix.DB;
using FenraNix.Sql;
using FenraNix.UI.Components;
using static Zalledor.App.Core.Resources.Models;

namespace Zalledor.App.Commands.Menu.Settings.Tools
{
    [AllarenAppCommandExport]
    internal class DekretMigrationCommand : AllarenAppCommandWithAutoRefresh
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.MenuNarzedzia;
        public override string Caption => Zalledor.App.Resources.Names.DekretMigrationCommand;
        public override object Image => null;

        public override void Execute() => DekretMigration();

        private void DekretMigration()
        {
            // This link serves both queries and is disposed after the progress lambda has used the
            // result. The inserts through SqlQueryInsertEx are not given this link.
            using (var link = DbManager.CreateLink())
            {
                // string.Format has no arguments here, so the text is used as written.
                var str = string.Format(
                    "SELECT EXISTS (SELECT FROM information_schema.tables WHERE table_schema = 'cfi' AND table_name = 'tb_predekrety');");
                     
                var tableExists = link.ExecuteScalar<bool>(str);
                if (!tableExists)
                {
                    AllarenUIManager.ShowMessage(this, DataStateType.Warning, DekretMigrationCommand_DekretMigration_Brak_danych_do_importu__Tabela_cfi_tb_predekrety_nie_istnieje_);
                    return;
                }
                
                // The inner join drops source rows whose dz_document_id has no matching
                // tr_idtrans. TO_CHAR with YYYYMM and the integer cast turn the document date into
                // year times 100 plus month.
                var result = link.Execute("select dz_id, dz_document_id, dz_etap, dz_dzial, dz_zlecenie_id, dz_koszt, dz_przychod, dz_ttw_idtowaru, dz_zlecenie_typ," + 
                                          "dz_documentdesc, es_idelem, dz_etap_projektu_id, dz_etap_projektu_rodzaj, TO_CHAR(tr_datawystaw, 'YYYYMM')::INTEGER as tr_datawystaw " +
                                          " from cfi.tb_predekrety JOIN tg_transakcje ON (dz_document_id  = tr_idtrans) ");

                if (result.RowCount == 0)
                {
                    AllarenUIManager.ShowMessage(this, DataStateType.Warning, DekretMigrationCommand_DekretMigration_Brak_danych_do_importu_);
                    return;
                }

                var exceptionList = new StringBuilder();
                AllarenUIManager.ShowProgress(this, DekretMigrationCommand_DekretMigration_Import_predekretu, () =>
                {
                    for (int i = 0; i < result.RowCount; i++)
                    {
                        // id starts at 0, so the error line still has a value when the failure
                        // comes before the dz_id column is read.
                        object id = 0;
                        try
                        {
                            var sco = new SqlQueryInsertEx("tb_predekret", "dz_id");
                            for (int j = 0; j < result.ColumnCount; j++)
                            {
                                var columnName = result.GetColumnName(j);
                                // dz_id is read only for the error text and is never added to the
                                // insert.
                                if (columnName == "dz_id")
                                    id = result.GetValue(i, j);
                                else
                                {
                                    var value = result.GetValue(i, j);
                                    // The direct unboxing cast expects a non-null int. A null
                                    // there throws, and the row lands in the error list. A zero
                                    // product id is written as NULL.
                                    if (columnName == "dz_ttw_idtowaru" && (int)value == 0)
                                        value = null;
                                    
                                    // The nullable cast lets a NULL pass unchanged, while 0 is
                                    // replaced by 32.
                                    if (columnName == "dz_zlecenie_typ" && (int?)value == 0)
                                        value = 32;

                                    // Only the column name changes, so the year-month integer is
                                    // stored under dz_miesiac.
                                    if (columnName == "tr_datawystaw")
                                        columnName = "dz_miesiac";
                                    
                                    sco.Add(columnName, SqlExpression.Argument(value));
                                }
                            }

                            sco.Execute();
                        }
                        catch (Exception ex)
                        {
                            // Each failure adds one line of the form ID, then the id, then the
                            // exception message.
                            exceptionList.Append("ID: " + id + ", " + ex.Message);
                            exceptionList.AppendLine();
                        }
                    }
                });

                // Any recorded failure replaces the success message with a single exception
                // holding every line, even if most rows were inserted.
                if (exceptionList.Length > 0)
                {
                    AllarenUIManager.ShowException(this, new Exception(exceptionList.ToString()));
                    return;
                }

                AllarenUIManager.ShowMessage(this, DataStateType.Success, DekretMigrationCommand_DekretMigration_Migracja_dekretow_zakonczona_powodzeniem_);
            }
        }
    }
}
