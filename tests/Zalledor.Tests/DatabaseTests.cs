/*
 * Runs against a PostgreSQL database of its own that the class fixture builds through the app's
 * create path and drops once the class is finished. The test constructor points DbManager at that
 * database, so every test in the class shares one connection setup and sees rows that other tests
 * have left behind. The tests cover the created schema and the administrator login, loading and
 * saving records through DTManager, the version check and an upgrade run in service mode,
 * LISTEN/NOTIFY delivery, and reconnecting after the server ends a backend.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FenraNix.DB.Postgres;
using FenraNix.DB.Utils;
using FenraNix.Sql;
using Npgsql;
using Xunit;
using Zalledor.Data.DB;
using Zalledor.Data.DB.ServiceMode;
using Zalledor.Data.DB.Tables;
using Zalledor.Data.DT;
using Zalledor.Internal.Enums;
using Zalledor.Security.Cryptography;


namespace Zalledor.Tests
{
    /// <summary>
    /// A database of its own (zalledor_test_&lt;random&gt;) made by the create_db path, dropped
    /// afterwards.
    /// </summary>
    public sealed class ZalledorDatabaseFixture : IDisposable
    {
        public string ConnectionString { get; }
        /// <summary>
        /// Takes the first 12 hex digits of a dashless GUID, for example
        /// "zalledor_test_3f9a0c1b7e24", so each run gets a new database and the name is made only
        /// of lowercase letters, digits and underscores.
        /// </summary>
        public string Name { get; } = "zalledor_test_" + Guid.NewGuid().ToString("N").Substring(0, 12);

        public ZalledorDatabaseFixture()
        {
            // Starts from the default connection string built from the PG* variables and changes
            // only the database name, so host, user and password still come from the environment.
            ConnectionString = new NpgsqlConnectionStringBuilder(PgSqlLinkProvider.CreateConnectionString()) { Database = Name }.ConnectionString;
            // The same call runs again near the end of
            // CreateDb_MakesTheSchemaTheCodeUses_AndTheAdministratorCanLogIn, which checks that a
            // second run adds nothing.
            DbVersionManager.CreateDatabaseStructure(ConnectionString, true);
        }

        public void Dispose()
        {
            // The notify manager and the provider are released first and the pools are cleared, so
            // that no connection of this process is still open on the test database when it is
            // dropped.
            DbManager.NotifyManager.Dispose();
            CoreDb.Provider = null;
            NpgsqlConnection.ClearAllPools();
            // A database cannot be dropped from a session connected to it, so this connects to
            // "postgres" with pooling off, and WITH (FORCE) ends any sessions that are still open.
            var builder = new NpgsqlConnectionStringBuilder(ConnectionString) { Database = "postgres", Pooling = false };
            using (var link = new PgSqlLinkProvider(builder.ConnectionString).CreateLink())
                link.ExecuteNonQuery("DROP DATABASE IF EXISTS \"" + Name + "\" WITH (FORCE)");
        }
    }

    /// <summary>
    /// xUnit creates one fixture for the whole class and passes that same instance to every test.
    /// </summary>
    public class DatabaseTests : IClassFixture<ZalledorDatabaseFixture>
    {
        private readonly ZalledorDatabaseFixture m_db;

        public DatabaseTests(ZalledorDatabaseFixture db)
        {
            m_db = db;
            // xUnit builds a new instance for each test, and this check keeps DbManager from being
            // initialized again while it already uses the fixture's database.
            if (DbManager.ConnectionString != db.ConnectionString)
                DbManager.Initialize(db.ConnectionString);
        }

        /// <summary>
        /// The login query of the app (its shape: eDataType table, md5 password, rights bit 0).
        /// </summary>
        private static int? Login(string login, string password)
        {
            // Joins employees to tm_hasla on the login and keeps only active rows whose method is
            // 1 and whose stored hash, upper-cased, equals the upper-cased MD5 of the password, so
            // the case of the stored hash does not matter.
            var q = new SqlQuerySelect();
            var p = q.From.Add(eDataType.Pracownicy);
            var m = q.Join.AddOn(SqlClauseJoinEntryType.Inner, "tm_hasla", "tm_login", p, "p_login");
            q.Select.Add(SqlExpression.IsBitOn(p.Column("p_uprawnieniapriv"), 0), "hasLoginRight");
            q.Select.Add(p.Column("p_idpracownika"), "userId");
            q.Where.AddEquals(p.Column("p_czyaktywny"), SqlExpression.True);
            q.Where.Add(SqlExpression.AreEquals(p.Column("p_login"), SqlExpression.Argument(login)));
            q.Where.Add(SqlExpression.And(SqlExpression.AreEquals(m.Column("tm_encmethod"), SqlExpression.One),
                SqlExpression.AreEquals(SqlFunction.Upper(m.Column("tm_haslo")), SqlExpression.Argument(CryptographyHelper.ToMD5(password).ToUpper()))));
            // A left join, so a login with no matching company row still gives a row; officeId
            // reads the tm_oddzial array at the company's index.
            var t = q.Join.AddOn(SqlClauseJoinEntryType.Left, "tb_firma", "fm_index", m, "tm_centrala");
            q.Select.Add(t.Column("fm_idindextab"), "companyIndex");
            q.Select.Add(m.Column("tm_oddzial")[t.Column("fm_idindextab")], "officeId");

            var r = DbManager.Execute(q.WithInfo("test", AllarenDbQueryAuthors.FenraNix));
            // A wrong password matches no row and gives null; a matching row with bit 0 of
            // p_uprawnieniapriv off also gives null.
            return r.IsNullOrEmpty() || !r.GetValue<bool>(0, "hasLoginRight") ? (int?)null : r.GetValue<int>(0, "userId");
        }

        [Fact]
        public async Task CreateDb_MakesTheSchemaTheCodeUses_AndTheAdministratorCanLogIn()
        {
            // Table names come back as schema.name; a declared name that has no dot is expected in
            // public.
            var tables = DbManager.Execute("SELECT table_schema || '.' || table_name AS name FROM information_schema.tables WHERE table_schema IN ('public', 'mv', 'mvv')").Select(x => x.GetValue<string>("name")).ToList();
            foreach (var table in TableInfoDeclaration.GetInfos(false))
                Assert.Contains(table.DatabaseName.Contains(".") ? table.DatabaseName : "public." + table.DatabaseName, tables);
            Assert.Contains("public.settings", tables);

            var admin = Login("admin", "admin");
            Assert.NotNull(admin);
            Assert.Null(Login("admin", "wrong"));
            Assert.Equal("Firma", DatabaseRepository.GetCompany(1).Name);
            Assert.Equal("admin", DatabaseRepository.GetUser("admin").Login);
            Assert.True(DbVersionManager.SupportsAllarenGroups);

            // The app's own statements run on it.
            DbManager.ExecuteNonQuery("UPDATE tm_hasla SET tm_centrala={0},tm_oddzial=NULL FROM tb_pracownicy AS p WHERE p.p_idpracownika={1} AND tm_login = p.p_login", 1, admin.Value);
            // The first statement passes its values as {0}/{1} arguments, while this one puts the
            // id into the SQL text by interpolation, so both forms are exercised.
            DbManager.ExecuteNonQuery($"UPDATE tm_hasla SET tm_oddzial[1]=1 FROM tb_pracownicy AS p WHERE p.p_idpracownika={admin.Value} AND tm_login = p.p_login");
            int id;
            using (var link = DbManager.CreateLink())
            using (var transaction = link.Begin())
            {
                // The new acw_id can be read from c.Key only after Execute has run on the link and
                // the transaction is committed.
                var changer = new DbTableChanger("tb_appcustomwindows", "acw_id", true);
                var c = changer.Records.Add(new DbRecordValues { ["acw_ownerid"] = admin.Value, ["acw_destopid"] = "d", ["acw_windowuri"] = "w", ["acw_instanceid"] = "i", ["acw_caption"] = "c" });
                changer.Execute(link);
                transaction.Commit();
                id = (int)c.Key;
            }
            // The "Kod" and "ID" aliases are the property names that ToObjects fills on RekordDTO.
            var rows = (await DbPrepareQueries.GetOrExecute(null, new FenraNix.DB.Query("SELECT acw_caption AS \"Kod\", acw_id AS \"ID\" FROM tb_appcustomwindows WHERE acw_ownerid = {0}", admin.Value))).ToObjects<Zalledor.Logic.DTO.RekordDTO>();
            Assert.Equal(id, rows.Single().ID);

            // Creating again changes nothing.
            DbVersionManager.CreateDatabaseStructure(m_db.ConnectionString, true);
            // A count of exactly 1 shows that the second create did not insert the administrator
            // again.
            Assert.Equal(1L, DbManager.ExecuteScalar<long>("SELECT count(*) FROM tb_pracownicy WHERE p_login = {0}", "admin"));
        }

        [Fact]
        public void Records_LoadAndSaveThroughDTManager()
        {
            var powiat = DbManager.ExecuteScalar<int>("INSERT INTO tb_powiat (pw_nazwa) VALUES ({0}) RETURNING pw_id", "Kraków");
            var klient = DbManager.ExecuteScalar<int>("INSERT INTO tb_klient (k_powiat, k_miejscowosc, k_geox) VALUES ({0}, {1}, {2}) RETURNING k_idklienta", powiat, "Kraków", 50.06);
            // ttw_leassamos_typ 2 is the value that GetLeasingSamOsTyp is expected to read back as
            // Elektryczne.
            var towar = DbManager.ExecuteScalar<int>("INSERT INTO tg_towary (ttw_nazwa, ttw_leassamos_typ) VALUES ('Auto', 2) RETURNING ttw_idtowaru");

            var k = (DTKlient)DTManager.Default.GetDT<IKlient>(klient);
            Assert.Equal("Kraków", k.Record.AdresPowiat.Nazwa);
            Assert.Equal(50.06, k.Record.Geox);
            // An id with no row gives null instead of throwing.
            Assert.Null(DTManager.Default.GetDT<IKlient>(-1));
            Assert.IsType<DTFirma>(DTManager.Default.GetDT<IFirma>(1));

            var t = DTManager.Default.GetDTByType<DTTowary>(towar);
            Assert.Equal(Zalledor.Data.DB.Custom.KHLeasingCarType.Elektryczne, t.Record.GetLeasingSamOsTyp());
            t.Record.SetField("_ttw_leassamos", true);
            t.Record.SetField("ttw_wartosc_leasingu", 150000.50m);
            // A value containing a quote and a SQL comment must be saved and read back unchanged,
            // and the table must survive the commit.
            t.Record.KontoKH1 = "402'; DROP TABLE tg_towary; --";
            t.Commit();
            // An unknown column name throws ArgumentException, and the record's values stay as
            // they were.
            Assert.Throws<ArgumentException>(() => t.Record.SetField("no_such_column", 1));

            var again = DTManager.Default.GetDTByType<DTTowary>(towar);
            Assert.True(again.Record.CzyLeasingSamOs);
            Assert.Equal(150000.50m, again.Record.WartoscLeasingu);
            Assert.Equal("402'; DROP TABLE tg_towary; --", again.Record.KontoKH1);
            // GetField gives the boolean back as its text form "True".
            Assert.Equal("True", again.Record.GetField("_ttw_leassamos"));

            // The missing id -5 is left out and the duplicate id is kept, so [towar, -5, towar]
            // gives [towar, towar].
            var list = DTManager.Default.GetDTListByType<DTTowary>(new[] { towar, -5, towar });
            Assert.Equal(new[] { towar, towar }, list.Select(x => x.ID));
        }

        [Fact]
        public void Version_ComparesWithTheApp_AndUpgradeBringsItBackInServiceMode()
        {
            Assert.Equal(ApplicationInfo.AllarenBuildVersion, DbManager.AllarenDatabaseVersion);
            Assert.False(DbManager.IsAllarenDatabaseVersionDifferentThenAppVersion);

            // Stores a version 30 days older than the build, which makes the database count as
            // different from the app.
            using (var link = DbManager.CreateLink())
                DbManager.SetInfo(link, "AllarenDatabaseVersion", ApplicationInfo.AllarenBuildVersion.AddDays(-30));
            Assert.True(DbManager.IsAllarenDatabaseVersionDifferentThenAppVersion);

            var admin = DatabaseRepository.GetUser("admin").Id;
            // The administrator passes the check; a freshly inserted user with no rights gets
            // UnauthorizedAccessException.
            DbVersionManager.DemandUserUpgradePermission(admin);
            var user = DbManager.ExecuteScalar<int>("INSERT INTO tb_pracownicy (p_login) VALUES ({0}) RETURNING p_idpracownika", "user" + Guid.NewGuid().ToString("N"));
            Assert.Throws<UnauthorizedAccessException>(() => DbVersionManager.DemandUserUpgradePermission(user));

            bool? serviceModeDuringUpgrade = null;
            // The extra "check" step runs inside the upgrade plan and records IsServiceMode while
            // the plan is executing; after Execute, service mode must be off and the stored
            // version must match the app again.
            var operation = new DbServiceModeOperation("upgrade", (log, token) =>
            {
                var plan = DbVersionManager.CreateUpgradeExecutionPlan(log, token);
                plan.Steps.Add("check", () => serviceModeDuringUpgrade = DbManager.IsServiceMode);
                return plan;
            });
            operation.Execute(null, CancellationToken.None);

            Assert.True(serviceModeDuringUpgrade);
            Assert.False(DbManager.IsServiceMode);
            Assert.False(DbManager.IsAllarenDatabaseVersionDifferentThenAppVersion);
        }

        [Fact]
        public async Task Notifications_ReachTheListener()
        {
            // The channel name contains this instance's id, so notifications meant for other
            // program instances are ignored.
            var channel = "lc_commands_" + DbManager.ProgramInstanceId;
            string received = null;
            using (var signal = new ManualResetEventSlim())
            {
                DbManager.NotifyManager.Notification += (s, e) =>
                {
                    if (e.Channel == channel)
                    {
                        received = e.Message;
                        signal.Set();
                    }
                };
                // LISTEN is awaited before pg_notify is sent, because PostgreSQL delivers a
                // notification only to sessions that were already listening.
                await DbManager.NotifyManager.ListenAsync(channel);
                DbManager.Execute("SELECT pg_notify({0}, {1})", channel, "hello");
                // The handler runs on the listener's thread, so the test waits on the event for up
                // to 10 seconds and does not poll.
                Assert.True(signal.Wait(TimeSpan.FromSeconds(10)));
            }
            Assert.Equal("hello", received);
        }

        [Fact]
        public void DroppedConnection_RaisesReconnecting_AndTheQueryRunsOnTheNewOne()
        {
            var attempts = 0;
            var reconnected = 0;
            EventHandler<DbLinkReconnectEventArgs> onReconnecting = (s, e) => attempts++;
            EventHandler onReconnected = (s, e) => reconnected++;
            DbManager.Reconnecting += onReconnecting;
            DbManager.Reconnected += onReconnected;
            try
            {
                using (var link = DbManager.CreateLink())
                {
                    // The link's backend pid is ended from a second, separate connection, which
                    // drops the first one on the server side.
                    var pid = link.ExecuteScalar<int>("SELECT pg_backend_pid()");
                    using (var other = new PgSqlLinkProvider(m_db.ConnectionString).CreateLink())
                        Assert.True(other.ExecuteScalar<bool>("SELECT pg_terminate_backend({0})", pid));
                    // A short pause gives the server time to close the backend before the next
                    // query.
                    Thread.Sleep(200);

                    // The same link must run the query after reconnecting, on a backend with a new
                    // pid.
                    Assert.Equal(1, link.ExecuteScalar<int>("SELECT 1"));
                    Assert.NotEqual(pid, link.ExecuteScalar<int>("SELECT pg_backend_pid()"));
                }
            }
            finally
            {
                // Removing the handlers in finally stops later tests from changing these counters.
                DbManager.Reconnecting -= onReconnecting;
                DbManager.Reconnected -= onReconnected;
            }
            // Exactly one reconnect attempt and one success are expected, and no query may be left
            // registered as executing.
            Assert.Equal(1, attempts);
            Assert.Equal(1, reconnected);
            Assert.Empty(DbManager.CurrentExecutingQueries);
        }
    }
}
