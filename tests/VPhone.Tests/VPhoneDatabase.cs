using System;
using System.Threading;
using FenraNix.DB.Postgres;
using Npgsql;
using VPhone.Framework.Diagnostics;
using Xunit;
using Zalledor.Data.DB;
using Zalledor.Security.Cryptography;
using CoreDbManager = Zalledor.Data.DB.DbManager;

namespace VPhone.Tests
{
    /// <summary>
    /// A database of its own (vphone_test_&lt;random&gt;) made by Zalledor's create path, then started
    /// as the program starts: its arguments (as the app's Chat command writes them), VPhone's
    /// DbManager (which runs vphone.sql) and the listening on the command and chat channels.
    /// The program's user is "admin"; "anna" is a second chat user. Dropped afterwards.
    /// </summary>
    public sealed class VPhoneDatabase : IDisposable
    {
        public string Name { get; } = "vphone_test_" + Guid.NewGuid().ToString("N").Substring(0, 12);
        public string ConnectionString { get; }
        public int Admin { get; }
        public int Anna { get; }

        public VPhoneDatabase()
        {
            ConnectionString = new NpgsqlConnectionStringBuilder(PgSqlLinkProvider.CreateConnectionString()) { Database = Name }.ConnectionString;
            DbVersionManager.CreateDatabaseStructure(ConnectionString, true);

            ApplicationInfo.Initialize(new CommandLineArgumentCollection(new[]
            {
                "/vprofile:test", "/vuser:admin", "/vpass:" + CryptographyHelper.Encrypt("admin"), "/dbhost:127.0.0.1:5432",
                "/dbname:" + Name, "/dbuser:postgres", "/dbpass:" + CryptographyHelper.Encrypt("postgres"), "/startview:Chat", "/taskbar",
            }));
            Data.DbManager.Initialize();
            Admin = ApplicationInfo.AllarenUserId;
            Anna = Data.DbManager.ExecuteScalar<int>("INSERT INTO tb_pracownicy (p_login, p_imie, p_nazwisko, p_dzial) VALUES ('anna', 'Anna', 'Nowak', 'IT') RETURNING p_idpracownika");
            Data.DbManager.ExecuteNonQuery("INSERT INTO tb_vphone_rights (p_idpracownika, vpr_chat) VALUES ({0}, true), ({1}, true)", Admin, Anna);

            Program.StartDatabase();
            Program.Subscribe();
            Program.StartChat();
            Program.SetChatStatus(ChatStatus.Connected);
            Thread.Sleep(500); // the LISTEN runs on the notifier's own connection
        }

        public void Dispose()
        {
            CoreDbManager.NotifyManager.Dispose();
            NpgsqlConnection.ClearAllPools();
            var builder = new NpgsqlConnectionStringBuilder(ConnectionString) { Database = "postgres", Pooling = false };
            using (var link = new PgSqlLinkProvider(builder.ConnectionString).CreateLink())
                link.ExecuteNonQuery("DROP DATABASE IF EXISTS \"" + Name + "\" WITH (FORCE)");
        }

        /// <summary>
        /// Waits (up to 10 s) until the condition holds, as notifications arrive on another thread.
        /// </summary>
        public static bool WaitFor(Func<bool> condition)
        {
            for (var i = 0; i < 100; i++)
            {
                if (condition())
                    return true;
                Thread.Sleep(100);
            }
            return condition();
        }
    }

    [CollectionDefinition("db")]
    public class VPhoneDatabaseCollection : ICollectionFixture<VPhoneDatabase> { }
}
