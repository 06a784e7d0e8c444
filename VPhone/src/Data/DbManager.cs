using System;
using System.Collections.Generic;
using FenraNix.DB.Postgres;
using Npgsql;
using VPhone.Framework;
using VPhone.ResourcesClasses;
using Zalledor.Security.Cryptography;
using CoreDbManager = Zalledor.Data.DB.DbManager;

namespace VPhone.Data
{
    /// <summary>
    /// The program's database: the Zalledor core's DbManager, connected to the database the
    /// command line names (ApplicationInfo), with the VPhone structure (Sql/vphone.sql) in place
    /// and the user of the login and password found.
    /// </summary>
    public static class DbManager
    {
        public static string ProgramInstanceId => CoreDbManager.ProgramInstanceId;
        public static PgSqlNotifyManager NotifyManager => CoreDbManager.NotifyManager;

        public static event EventHandler<Zalledor.Data.DB.DbLinkReconnectEventArgs> Reconnecting
        {
            add => CoreDbManager.Reconnecting += value;
            remove => CoreDbManager.Reconnecting -= value;
        }
        public static event EventHandler Reconnected
        {
            add => CoreDbManager.Reconnected += value;
            remove => CoreDbManager.Reconnected -= value;
        }

        public static void Initialize()
        {
            var builder = new NpgsqlConnectionStringBuilder
            {
                Host = ApplicationInfo.DbHost,
                Port = ApplicationInfo.DbPort,
                Database = ApplicationInfo.DbName,
                Username = ApplicationInfo.DbUser,
                Password = ApplicationInfo.DbPassword,
                ApplicationName = ApplicationInfo.ProductCode,
            };
            CoreDbManager.Initialize(builder.ConnectionString);

            using (var stream = typeof(DbManager).Assembly.GetManifestResourceStream("VPhone.Data.Sql.vphone.sql"))
            using (var reader = new System.IO.StreamReader(stream))
                CoreDbManager.ExecuteNonQuery(reader.ReadToEnd());

            // The login's password is checked as the app checks it (tm_hasla: kept plain, method 0,
            // or as its MD5, method 1), and so are the user's being active and the login right
            // (bit 0 of the rights, or without the groups bit 19 of the blockades off); a wrong
            // one is refused like an unknown login.
            var loginRight = Zalledor.Data.DB.DbVersionManager.SupportsAllarenGroups ? "(p.p_uprawnieniapriv & 1) <> 0" : "(p.p_zablokowany & 524288) = 0";
            var userId = CoreDbManager.ExecuteScalar<int?>("SELECT p.p_idpracownika FROM tb_pracownicy p JOIN tm_hasla m ON m.tm_login = p.p_login WHERE p.p_login = {0} " +
                "AND ((m.tm_encmethod = 0 AND upper(md5(m.tm_haslo)) = {1}) OR (m.tm_encmethod = 1 AND upper(m.tm_haslo) = {1})) AND p.p_czyaktywny AND " + loginRight,
                ApplicationInfo.AllarenUserLogin, CryptographyHelper.ToMD5(ApplicationInfo.AllarenUserPassword).ToUpper());
            if (userId == null)
                throw new UserException(string.Format(ExceptionNames.AuthorizeUserException, ApplicationInfo.AllarenUserLogin));
            ApplicationInfo.AllarenUserId = userId.Value;
        }

        public static IList<T> Execute<T>(object query) => CoreDbManager.Execute<T>(query);
        public static IList<T> Execute<T>(string query, params object[] args) => CoreDbManager.Execute<T>(query, args);
        public static int ExecuteNonQuery(string query, params object[] args) => CoreDbManager.ExecuteNonQuery(query, args);
        public static T ExecuteScalar<T>(string query, params object[] args) => CoreDbManager.ExecuteScalar<T>(query, args);
    }
}
