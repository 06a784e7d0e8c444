using System;
using System.Collections.Generic;
using FenraNix.DB.Postgres;
using Npgsql;
using VPhone.Framework;
using VPhone.ResourcesClasses;
using CoreDbManager = Zalledor.Data.DB.DbManager;

namespace VPhone.Data
{
    /// <summary>
    /// The program's database: the Zalledor core's DbManager, connected to the database the
    /// command line names (ApplicationInfo), with the VPhone structure (Sql/vphone.sql) in place
    /// and the user of the login found.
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

            var userId = CoreDbManager.ExecuteScalar<int?>("SELECT p_idpracownika FROM tb_pracownicy WHERE p_login = {0}", ApplicationInfo.AllarenUserLogin);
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
