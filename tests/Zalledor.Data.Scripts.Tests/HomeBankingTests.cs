/*
 * Integration tests for the home-banking export formats loaded as plug-ins, run against a
 * PostgreSQL database of their own. PaymentsDatabase creates that database through Zalledor's
 * structure creation together with a test_payments table. Its Add inserts one fixed payment with a
 * chosen description, and Dispose drops the database. Each test-class instance registers
 * PaymentsInitializer as the IOutTransferInitializer component, so exports fill their transfers
 * from test_payments and set its exported flag. Each test exports to a memory stream, then checks
 * the lines written, the exported flags and how errors are gathered.
 */
using System;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Text;
using FenraNix.ComponentModel.Composition;
using FenraNix.DB.Postgres;
using Npgsql;
using Xunit;
using Zalledor.Plugins;
using Zalledor.Data.DB;
using Zalledor.Data.Scripts.Interfaces.HomeBanking;
using Zalledor.Data.Scripts.Interfaces.HomeBanking.Helpers;
using Zalledor.Data.Scripts.Interfaces.HomeBanking.Singles;
using Zalledor.Scripts.SimpleHomeBankingPlugin;
using Zalledor.Scripts.SimpleHomeBankingPlugin.Helpers;

namespace Zalledor.Data.Scripts.Tests
{
    // A database of its own made by Zalledor's create path, with a payments table of the test's
    // own (no part names one), dropped afterwards.
    public sealed class PaymentsDatabase : IDisposable
    {
        /// <summary>
        /// Both account numbers appear verbatim in the expected export lines below.
        /// </summary>
        public const string Src = "PL61109010140000071219812874", Dst = "49102028922276300500000000";
        /// <summary>
        /// Twelve hex digits of a new Guid make the database name unique, so separate runs do not
        /// collide.
        /// </summary>
        private readonly string m_name = "zalledor_scripts_test_" + Guid.NewGuid().ToString("N").Substring(0, 12);

        public PaymentsDatabase()
        {
            var cs = new NpgsqlConnectionStringBuilder(PgSqlLinkProvider.CreateConnectionString()) { Database = m_name }.ConnectionString;
            DbVersionManager.CreateDatabaseStructure(cs, true);
            // exported starts false, so a row reads as exported only after
            // MarkAsExportedInDatabase updates it.
            DbManager.ExecuteNonQuery("CREATE TABLE test_payments (id serial PRIMARY KEY, src text, dst text, src_name text, dst_name text, address text, postal text, amount numeric, descr text, date date, ref text, exported boolean DEFAULT false)");
        }

        /// <summary>
        /// Rows differ only in description; RETURNING id gives the serial ID that the exports use.
        /// The quotes and comma in the source name test how each format escapes text.
        /// </summary>
        public int Add(string description) => DbManager.ExecuteScalar<int>(
            "INSERT INTO test_payments (src, dst, src_name, dst_name, address, postal, amount, descr, date, ref) VALUES ({0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9}) RETURNING id",
            Src, Dst, "Firma \"Alfa\", sp. z o.o.", "Beta", "Polna 1", "00-950", 123.45m, description, new DateTime(2024, 1, 31), "REF1");

        public void Dispose()
        {
            // Pooled connections are cleared and a pool-free connection to the postgres database
            // is used, so no connection of this process keeps the dropped database open; WITH
            // (FORCE) ends any sessions that remain.
            NpgsqlConnection.ClearAllPools();
            var builder = new NpgsqlConnectionStringBuilder(DbManager.ConnectionString) { Database = "postgres", Pooling = false };
            using (var link = new PgSqlLinkProvider(builder.ConnectionString).CreateLink())
                link.ExecuteNonQuery("DROP DATABASE IF EXISTS \"" + m_name + "\" WITH (FORCE)");
        }
    }

    // Plays the app's part: fills transfers from the payments table and marks them exported.
    internal class PaymentsInitializer : IOutTransferInitializer
    {
        /// <summary>
        /// Only the ID-based path is supported; a transfer without an ID is never filled.
        /// </summary>
        public bool Init(HBSingleOutTransfer outTransfer) => false;

        public bool InitByIDPlatnosci(HBSingleOutTransfer t, int id)
        {
            var r = DbManager.Execute("SELECT * FROM test_payments WHERE id = {0}", id);
            // An unknown payment ID returns false and leaves the transfer untouched.
            if (r.Count == 0)
                return false;
            string S(string column) => r.GetValue<string>(0, column);
            t.SourceBankAccountIBAN = S("src");
            t.DestBankAccountIBAN = S("dst");
            t.SourceFirmaName = S("src_name");
            t.DestFirmaName = S("dst_name");
            t.DestFirmaAddress = S("address");
            t.DestFirmaPostalCode = S("postal");
            t.Value = r.GetValue<decimal>(0, "amount");
            // The currency is fixed, since the table has no currency column.
            t.Currency = "PLN";
            t.Description = S("descr");
            t.ProposedDate = r.GetValue<DateTime>(0, "date");
            t.ReferencjeKlienta = S("ref");
            return true;
        }

        public bool MarkAsExportedInDatabase(HBSingleOutTransfer outTransfer, int id, string messageID = null)
            => DbManager.ExecuteNonQuery("UPDATE test_payments SET exported = true WHERE id = {0}", id) == 1;
    }

    // A format whose helper reports an error for each payment but the first.
    internal class FailingHomeBanking : SimpleHomeBanking, IHomeBanking
    {
        private class Helper : HBExportHelperImpl
        {
            /// <summary>
            /// Only the first transfer's ID gets no exception, so every later payment reports an
            /// error.
            /// </summary>
            public override Exception GetExceptionByIDPlatnosci(int id) => Transfers.First().IDPlatnosci == id ? null : new InvalidOperationException("payment " + id);
        }

        /// <summary>
        /// The explicit implementation replaces the helper only for calls made through
        /// IHomeBanking.
        /// </summary>
        HBExportHelper IHomeBanking.GetExportHelper() => new Helper();
    }

    public class HomeBankingTests : IClassFixture<PaymentsDatabase>
    {
        private readonly PaymentsDatabase m_db;
        // The formats come as the app gets them: its plug-in manager loads modules/.
        private static readonly Lazy<AggregateCatalog> s_plugins = new Lazy<AggregateCatalog>(() =>
        {
            var catalog = new AggregateCatalog();
            AllarenPluginManager.LoadPlugins(catalog);
            return catalog;
        });

        public HomeBankingTests(PaymentsDatabase db)
        {
            m_db = db;
            // The component manager is replaced for every test instance, and the payments
            // initializer is then registered on it.
            ApplicationComponentManager.Manager = new ExportComponentManager(s_plugins.Value);
            ApplicationComponentManager.Manager.Register(new ExportComponent<IOutTransferInitializer>(null, typeof(IOutTransferInitializer), typeof(PaymentsInitializer), new Uri("test://payments"), () => new PaymentsInitializer(), null));
        }

        private static string[] Export(IHomeBanking hb, HomeBankingClassFactory.ExportOptions options, params int[] ids)
        {
            using (var stream = new MemoryStream())
            {
                HomeBankingClassFactory.PerformExportToStream(hb, stream, options, ids);
                // The output is decoded as UTF-8 and split on Environment.NewLine without empty
                // entries, which gives one string per record.
                return Encoding.UTF8.GetString(stream.ToArray()).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        private static bool Exported(int id) => DbManager.ExecuteScalar<bool>("SELECT exported FROM test_payments WHERE id = {0}", id);

        [Fact]
        public void Factory_FindsTheThreeFormats_AndExportsPaymentsToAStreamInEach()
        {
            // Exactly these two plug-in files must have loaded.
            Assert.Equal(new[] { "Plugins.KHWzorzecPozycjaProcessor.dll", "Zalledor.Scripts.SimpleHomeBankingPlugin.dll" },
                AllarenPluginManager.Plugins.Where(x => x.Status == AllarenPluginStatus.Loaded).Select(x => Path.GetFileName(x.StartupAssembly.FileName)).OrderBy(x => x));
            // Null entries from the factory are skipped; formats are keyed by name, so a duplicate
            // name would throw.
            var formats = HomeBankingClassFactory.ClassFactory().Where(x => x != null).ToDictionary(x => x.FormatName);
            Assert.Equal(new[] { "Elixir PLI (15 pól)", "Elixir PLI (16 pól)", "Simple Home Banking" }, formats.Keys.OrderBy(x => x));

            foreach (var hb in formats.Values)
            {
                var a = m_db.Add("Faktura 1#0#Faktura 2");
                var b = m_db.Add("Zaliczka");
                // With no options, the exported payments are marked in the table, as the next
                // check shows.
                var lines = Export(hb, null, a, b);
                Assert.Equal(2, lines.Length);
                Assert.True(Exported(a) && Exported(b));
                if (hb.FormatName == "Simple Home Banking")
                    Assert.StartsWith($"\"{PaymentsDatabase.Src}\",\"{PaymentsDatabase.Dst}\",\"123", lines[0]);
                else
                    Assert.Equal($"110,20240131,12345,10901014,0,\"{PaymentsDatabase.Src}\",\"{PaymentsDatabase.Dst}\","
                        + "\"Firma )Alfa)  sp. z o.o.|||\",\"Beta||Polna 1|00-950\",0,10202892,\"Faktura 1|Faktura 2||\",\"\",\"\",\"51\""
                        + (hb.FormatName.Contains("16") ? ",\"REF1\"" : ""), lines[0]);
            }

            var notMarked = m_db.Add("Bez oznaczenia");
            // MarkPaymentsAsExported = false writes the payment but leaves its row unmarked.
            Export(formats["Simple Home Banking"], new HomeBankingClassFactory.ExportOptions { MarkPaymentsAsExported = false }, notMarked);
            Assert.False(Exported(notMarked));
        }

        [Fact]
        public void PerformExportToStream_CollectsTheErrorsOfEachPayment_AfterExportingAll()
        {
            var a = m_db.Add("A");
            var b = m_db.Add("B");
            // Export carries on past the failing payment and throws afterwards, with one inner
            // exception for each error.
            var ex = Assert.Throws<AggregateException>(() => Export(new FailingHomeBanking(), null, a, b));
            Assert.Equal("payment " + b, Assert.Single(ex.InnerExceptions).Message);
            // Both payments are marked exported even though b reported an error.
            Assert.True(Exported(a) && Exported(b));
        }

        [Fact]
        public void ExportHelper_GivesTheStatusOfAnAddedPayment_AndErrorForOneNeverAdded()
        {
            var a = m_db.Add("A");
            var helper = new HBExportHelperImpl();
            helper.AddToOutput(helper.CreateOutTransfer(a));
            Assert.Equal(eOutStatus.eOS_Reday_To_ExportToFile, helper.GetStatusByIDPlatnosci(a));
            // An ID that was never added reports Error rather than throwing.
            Assert.Equal(eOutStatus.Error, helper.GetStatusByIDPlatnosci(a + 1));
        }
    }
}
