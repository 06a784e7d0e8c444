/*
 * These tests run the Settings menu's commands through the app that StartedApp starts once for the
 * "App" collection. Each command runs on the app's thread by way of Invoke, Open or Message, and
 * the tests check the windows it opens, the grid rows it shows or the database through DbManager.
 * All tests share that app and its database, so each one puts back what it changes: it restarts
 * the stopped service, drops the cfi schema and switches the test database off again.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using ELMEVEX.Threading;
using Xunit;
using Zalledor.App.Commands;
using Zalledor.App.Commands.Menu.Settings;
using Zalledor.App.Commands.Menu.Settings.General;
using Zalledor.App.Commands.Menu.Settings.Tools;
using Zalledor.Data.DB;
using Zalledor.Services.Net;
using Zalledor.Services.Services;
using FenraNix.UI;

namespace Zalledor.App.Tests
{
    /// <summary>
    /// The Settings menu's commands (settings, periodic and tools) run through the started app.
    /// </summary>
    [Collection("App")]
    public class SettingsTests
    {
        private readonly StartedApp m_app;

        /// <summary>
        /// xUnit passes in the collection's one StartedApp rather than a new app for each test
        /// class.
        /// </summary>
        public SettingsTests(StartedApp app) => m_app = app;

        [Fact]
        public void SettingsCommands_ShowTheirScreens_AndHideWhatTheLicenceOrDeveloperModeLacks()
        {
            // Exchange rates need the multi-currency licence; the designers need developer mode.
            foreach (var hidden in new AllarenAppCommand[] { m_app.Command<ShowExchangeRatesCommand>(), m_app.Command<ShowSettingsDesignerCommand>(), m_app.Command<ShowPermissionsDesignerCommand>() })
                Assert.False(m_app.Invoke(() => hidden.Status.IsVisible));

            // Message skips any progress screen and returns the last text of the closing message,
            // so only the end of that text is matched.
            Assert.EndsWith("The dialog \"SlownikiD\" is not available.", m_app.Message(m_app.Command<ShowDictionariesCommand>().Execute));
        }

        [Fact]
        public void LocalServices_ListTheRunningServices_AndStopAndStartTheFocusedOne()
        {
            var window = m_app.Open(m_app.Command<ShowLocalServicesCommand>().Execute);
            var grid = window.Find<DevExpress.XtraGrid.GridControl>();
            // The grid's rows are read on the app's thread, because the DataSource belongs to the
            // UI.
            var rows = m_app.Invoke(() => ((System.Collections.IList)grid.DataSource).Cast<ServiceListViewModel.ServiceRow>().ToList());
            var ping = rows.Single(x => x.Service is DbPingService);
            // The Stop and Start buttons act on the focused row, so the ping service's row is
            // focused first.
            m_app.Invoke(() => ((DevExpress.XtraGrid.Views.Grid.GridView)grid.MainView).FocusedRowHandle = rows.IndexOf(ping));
            Control Button(string caption) => window.Find<Control>(x => x.Text == caption);

            Assert.Equal("Active", ping.State);
            Assert.False(m_app.Invoke(() => Button("Start").Enabled));
            m_app.Invoke(() => ((DevExpress.XtraEditors.SimpleButton)Button("Stop")).PerformClick());
            Assert.Equal("Inactive", ping.State);
            // Stopping the service takes it out of Service.Services, and Start puts it back, so
            // later tests find it running.
            Assert.DoesNotContain(ping.Service, Service.Services);
            m_app.Invoke(() => ((DevExpress.XtraEditors.SimpleButton)Button("Start")).PerformClick());
            Assert.Contains(ping.Service, Service.Services);
            Assert.False(m_app.Invoke(() => Button("Start").Enabled));
            window.Close();
        }

        [Fact]
        public void VacuumFull_RunsFromTheServiceModeWindow_AndRewritesTheTables()
        {
            // PostgreSQL gives a table a new relfilenode when VACUUM FULL rewrites it, so a
            // changed value shows that the rewrite ran.
            long Node() => DbManager.ExecuteScalar<long>("SELECT relfilenode::bigint FROM pg_class WHERE relname = 'tb_predekret'");
            var before = Node();

            var window = m_app.Open(m_app.Command<RunVacuumFullCommand>().Execute);
            m_app.Invoke(() => window.Find<RibbonControl>().Items.Cast<BarItem>().Single(x => x.Caption == "Execute").PerformClick());
            // The operation runs after the click returns, so the test polls for the "Done." text
            // box for up to 120 seconds.
            StartedApp.WaitFor(() => window.Find<TextBox>(x => x.Text == "Done.") != null, "the operation's end");
            window.Close();

            Assert.NotEqual(before, Node());
        }

        [Fact]
        public void DekretMigration_CopiesThePrePostingsOfExistingDocuments_AndListsTheRowsThatFail()
        {
            var command = m_app.Command<DekretMigrationCommand>();
            Assert.Contains("cfi_tb_predekrety", m_app.Message(command.Execute));

            var document = DbManager.ExecuteScalar<int>("INSERT INTO tg_transakcje (tr_datawystaw) VALUES ('2023-07-15') RETURNING tr_idtrans");
            // The source table has all of tb_predekret's columns except dz_miesiac, which the
            // migration fills in itself.
            DbManager.ExecuteNonQuery("CREATE SCHEMA cfi; CREATE TABLE cfi.tb_predekrety (LIKE tb_predekret); ALTER TABLE cfi.tb_predekrety DROP COLUMN dz_miesiac");
            try
            {
                // The second row has no product (the cast of its id fails); the third no document.
                DbManager.ExecuteNonQuery("INSERT INTO cfi.tb_predekrety (dz_id, dz_document_id, dz_koszt, dz_ttw_idtowaru, dz_zlecenie_typ) VALUES (10, {0}, 5, 0, 0), (11, {0}, 6, NULL, 1), (12, {0} + 1, 7, 0, 0)", document);

                // Row 11 fails, and the message lists it by its ID.
                Assert.Contains("ID: 11, ", m_app.Message(command.Execute));

                var copied = DbManager.ExecuteScalar<string>("SELECT string_agg(dz_document_id || ' ' || dz_koszt || ' ' || coalesce(dz_ttw_idtowaru, -1) || ' ' || dz_zlecenie_typ || ' ' || dz_miesiac, ';') FROM tb_predekret");
                // Only row 10 is copied. Its cost 5 becomes 5.00 and its product id 0 ends up
                // NULL, which coalesce shows as -1. Its order type 0 becomes 32, and its month is
                // 202307, taken from the document date 2023-07-15.
                Assert.Equal(document + " 5.00 -1 32 202307", copied);
            }
            finally
            {
                // Dropping the schema and emptying tb_predekret stops the next run from finding
                // old source or target rows.
                DbManager.ExecuteNonQuery("DROP SCHEMA cfi CASCADE; DELETE FROM tb_predekret");
            }
        }

        [Fact]
        public void TestDatabaseSettings_MakeTheDatabaseATestOne_AndANormalOneAgain()
        {
            void Switch(bool value)
            {
                var window = m_app.Open(() => UIManager.ExecuteAsync(null, m_app.Command<ShowTestDatabaseSettingsCommand>().ExecuteWithResult()));
                // Close cancels by default, yet the test still expects the change, so ticking the
                // box applies it at once.
                m_app.Invoke(() => window.Find<CheckBox>().CheckState = value ? CheckState.Checked : CheckState.Unchecked);
                window.Close();
            }

            Switch(true);
            Assert.True(DbManager.IsTestingDatabase);
            Switch(false);
            // Switching back is checked through the stored DatabaseKind setting, which returns to
            // "0".
            Assert.Equal("0", DbManager.ExecuteScalar<string>("SELECT value FROM settings WHERE name = {0}", "DatabaseKind"));
        }
    }
}
