using System;
using System.IO;
using System.Text;
using System.Threading;
using FenraNix.DB;
using FenraNix.DB.Postgres;
using FenraNix.UI.Threading;
using Npgsql;
using Zalledor.Internal.Enums;
using Zalledor.Settings;
using Names = Zalledor.Data.Resources.Names;

namespace Zalledor.Data.DB
{
    /// <summary>
    /// Creates the database's structure (create_db, create_empty_db) and brings an older one up to
    /// the program's version (upgrade_db). The structure is the SQL shipped in Data/DB/Sql; each
    /// of its statements may run again, so an upgrade runs it over the existing structure and then
    /// stamps the database with the program's version.
    /// </summary>
    public static class DbVersionManager
    {
        /// <summary>
        /// Whether the employees carry the rights of the groups (tb_pracownicy.p_uprawnieniapriv);
        /// otherwise the login right is read from p_zablokowany.
        /// </summary>
        public static bool SupportsAllarenGroups => DbManager.ExecuteScalar<bool>(
            "SELECT EXISTS (SELECT 1 FROM information_schema.columns WHERE table_schema = current_schema() AND table_name = 'tb_pracownicy' AND column_name = 'p_uprawnieniapriv')");

        /// <summary>
        /// Throws unless the user holds the users-and-rights right.
        /// </summary>
        public static void DemandUserUpgradePermission(int userId)
        {
            var mask = DbManager.ExecuteScalar<long?>("SELECT p_uprawnieniapriv FROM tb_pracownicy WHERE p_idpracownika = {0} AND p_czyaktywny", userId);
            if (mask == null || (mask.Value & (1L << (int)ePracownikUprawnienie.PRACOWNIK_UPRAWNIENIE_0_UZYTKOWNIKI_I_UPRAWNIENIA)) == 0)
                throw new UnauthorizedAccessException(Names.DbVersionManager_DemandUserUpgradePermission_Brak_uprawnien);
        }

        public static ExecutionPlan CreateUpgradeExecutionPlan(Action<string> log, CancellationToken cancellationToken)
        {
            var plan = new ExecutionPlan();
            plan.Steps.Add(Names.DbVersionManager_CreateUpgradeExecutionPlan_Aktualizacja_struktury_bazy, () =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                log?.Invoke(Names.DbVersionManager_CreateUpgradeExecutionPlan_Aktualizacja_struktury_bazy);
                using (var link = DbManager.CreateLink())
                using (var transaction = link.Begin())
                {
                    CreateStructure(link);
                    transaction.Commit();
                }
            });
            plan.Steps.Add(Names.DbVersionManager_CreateUpgradeExecutionPlan_Zapis_wersji_bazy, () =>
            {
                log?.Invoke(Names.DbVersionManager_CreateUpgradeExecutionPlan_Zapis_wersji_bazy + ": " + ApplicationInfo.AllarenBuildVersionWithPatchString);
                using (var link = DbManager.CreateLink())
                    SetVersion(link);
            });
            return plan;
        }

        /// <summary>
        /// Refreshes the planner's statistics of all tables.
        /// </summary>
        public static ExecutionPlan CreateCleanupPlan()
        {
            var plan = new ExecutionPlan();
            plan.Steps.Add(Names.DbVersionManager_CreateUpgradeExecutionPlan_Porzadkowanie_bazy, () => DbManager.ExecuteNonQuery("ANALYZE"));
            return plan;
        }

        #region Creation

        /// <summary>
        /// Creates the database the connection string names when the server has none of that
        /// name, connects the program to it and creates its structure, stamped with the program's
        /// version; with start data also the first company and its administrator.
        /// </summary>
        public static void CreateDatabaseStructure(string connectionString, bool withStartData)
        {
            var builder = new NpgsqlConnectionStringBuilder(connectionString);
            var name = builder.Database;
            builder.Database = "postgres";
            var server = new PgSqlLinkProvider(builder.ConnectionString);
            using (var link = server.CreateLink())
            {
                if (!link.ExecuteScalar<bool>("SELECT EXISTS (SELECT 1 FROM pg_database WHERE datname = {0})", name))
                    link.ExecuteNonQuery("CREATE DATABASE \"" + name.Replace("\"", "\"\"") + "\"");
            }

            if (DbManager.ConnectionString != connectionString)
                DbManager.Initialize(connectionString);

            using (var link = DbManager.CreateLink())
            using (var transaction = link.Begin())
            {
                CreateStructure(link);
                if (withStartData)
                    link.ExecuteNonQuery(ReadSql("create_db_data.sql"));
                SetVersion(link);
                transaction.Commit();
            }
        }

        private static void CreateStructure(IDbLink link)
        {
            link.ExecuteNonQuery(SettingsManager.CreateTableSql);
            link.ExecuteNonQuery(ReadSql("create_db.sql"));
        }

        private static void SetVersion(IDbLink link)
        {
            DbManager.SetInfo(link, "AllarenDatabaseVersion", ApplicationInfo.AllarenBuildVersion);
            DbManager.SetInfo(link, "AllarenDatabasePatch", ApplicationInfo.AllarenPatchVersion);
        }

        internal static string ReadSql(string fileName)
        {
            using (var stream = typeof(DbVersionManager).Assembly.GetManifestResourceStream("Zalledor.Data.DB.Sql." + fileName))
            using (var reader = new StreamReader(stream, Encoding.UTF8))
                return reader.ReadToEnd();
        }

        #endregion
    }
}
