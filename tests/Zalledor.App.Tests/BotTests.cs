using System;
using FenraNix.DB.Postgres;
using Npgsql;
using Xunit;
using Zalledor.App.Bot;
using Zalledor.Data.DB;
using Zalledor.Services.Bot;

namespace Zalledor.App.Tests
{
    /// <summary>
    /// The bot services the developer commands start (they start a web app beside the program),
    /// on a database of the app's own structure, which holds no licence.
    /// </summary>
    public sealed class BotTests : IDisposable
    {
        private readonly string m_connectionString = new NpgsqlConnectionStringBuilder(PgSqlLinkProvider.CreateConnectionString())
        {
            Database = "app_bot_" + Guid.NewGuid().ToString("N").Substring(0, 12),
            Pooling = false
        }.ConnectionString;

        public BotTests()
        {
            DbVersionManager.CreateDatabaseStructure(m_connectionString, true);
            DbManager.NotifyManager.Dispose();
        }

        public void Dispose()
        {
            NpgsqlConnection.ClearAllPools();
            using (var link = new PgSqlLinkProvider(new NpgsqlConnectionStringBuilder(m_connectionString) { Database = "postgres" }.ConnectionString).CreateLink())
                link.ExecuteNonQuery("DROP DATABASE IF EXISTS \"" + new NpgsqlConnectionStringBuilder(m_connectionString).Database + "\" WITH (FORCE)");
        }

        [Fact]
        public void AllarenLiteService_WithoutItsLicence_IsRefusedBeforeAnythingStarts()
        {
            var service = new AllarenLiteBotService();
            var arguments = new BotServiceArguments { ["urls"] = "http://localhost:5000" };

            var error = Assert.Throws<Exception>(() => service.Start(arguments));

            Assert.Equal("Brak licencji AllarenLite", error.Message);
            service.Stop();
        }
    }
}
