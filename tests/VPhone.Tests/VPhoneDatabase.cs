/*
 * Sets up a fresh PostgreSQL database for each test collection and starts the program's database
 * and chat layers against it. The program is signed in as admin, and a second employee is seeded.
 * Both employees get chat rights before the program's start steps run. Dispose releases the
 * notification listener and pooled connections, then drops the database. WaitFor lets tests poll
 * state that a background listener fills.
 */
using System;
using System.Threading;
using FenraNix.DB.Postgres;
using Npgsql;
using VPhone.Framework.Diagnostics;
using Xunit;
using Zalledor.Data.DB;
using Zalledor.Security.Cryptography;

namespace VPhone.Tests
{
    /// <summary>Own database (Zalledor's create path), then the program's start as "admin"; "anna" chats too.</summary>
    public sealed class VPhoneDatabase : IDisposable
    {
        /// <summary>
        /// Twelve hex characters of a GUID keep concurrent runs from colliding on a name.
        /// </summary>
        public string Name { get; } = "vphone_test_" + Guid.NewGuid().ToString("N").Substring(0, 12);
        public int Admin { get; }
        public int Anna { get; }

        public VPhoneDatabase()
        {
            DbVersionManager.CreateDatabaseStructure(new NpgsqlConnectionStringBuilder(PgSqlLinkProvider.CreateConnectionString()) { Database = Name }.ConnectionString, true);
            // Passwords are passed encrypted with CryptographyHelper.
            ApplicationInfo.Initialize(new CommandLineArgumentCollection(new[] { "/vprofile:test", "/vuser:admin", "/vpass:" + CryptographyHelper.Encrypt("admin"),
                "/dbhost:127.0.0.1:5432", "/dbname=" + Name, "/dbuser:postgres", "/dbpass:" + CryptographyHelper.Encrypt("postgres"), "-StartView", "Chat", "--taskbar" }));
            Data.DbManager.Initialize();
            // The id is read only after DbManager.Initialize has run.
            Admin = ApplicationInfo.AllarenUserId;
            Anna = Data.DbManager.ExecuteScalar<int>("INSERT INTO tb_pracownicy (p_login, p_imie, p_nazwisko) VALUES ('anna', 'Anna', 'Nowak') RETURNING p_idpracownika");
            Data.DbManager.ExecuteNonQuery("INSERT INTO tb_vphone_rights (p_idpracownika, vpr_chat) VALUES ({0}, true), ({1}, true)", Admin, Anna);

            // The order matters: database first, then the notification subscription, then chat,
            // and only then is the status set to Connected.
            Program.StartDatabase();
            Program.Subscribe();
            Program.StartChat();
            Program.SetChatStatus(ChatStatus.Connected);
            Thread.Sleep(500);
        }

        public void Dispose()
        {
            // Closing the listener and clearing the pools frees this process's connections to the
            // database.
            DbManager.NotifyManager.Dispose();
            NpgsqlConnection.ClearAllPools();
            // The connection goes to the postgres database without pooling. WITH (FORCE) ends any
            // sessions still connected so the drop can go ahead.
            using (var link = new PgSqlLinkProvider(new NpgsqlConnectionStringBuilder(PgSqlLinkProvider.CreateConnectionString()) { Database = "postgres", Pooling = false }.ConnectionString).CreateLink())
                link.ExecuteNonQuery("DROP DATABASE IF EXISTS \"" + Name + "\" WITH (FORCE)");
        }

        public static bool WaitFor(Func<bool> condition)
        {
            // The listener thread fills the lists the condition reads: a read that meets a change is
            // read again.
            bool Holds() { try { return condition(); } catch (InvalidOperationException) { return false; } }
            // The condition is tried up to 100 times, 100 ms apart, which is about ten seconds. A
            // last check after the loop supplies the result.
            for (var i = 0; i < 100 && !Holds(); i++)
                Thread.Sleep(100);
            return Holds();
        }
    }

    [CollectionDefinition("db")]
    public class VPhoneDatabaseCollection : ICollectionFixture<VPhoneDatabase> { }
}
