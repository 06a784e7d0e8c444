using System;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using Npgsql;
using FenraNix.ComponentModel.Composition;
using FenraNix.UI.Threading;
using Zalledor.Data.DB;
using Zalledor.Plugins;
using Zalledor.Security.Cryptography;
using Zalledor.App.Windows.Internal;

namespace Zalledor.App
{
    /// <summary>
    /// Loads the app for a start command: connects to the database, logs the
    /// user in through the exported IAllarenAppContextManager, loads the plugins and composes the
    /// MEF exports of the app and its plugins.
    /// </summary>
    static class AllarenAppLoader
    {
        public static bool AppLoaded => ApplicationInfo.AppLoaded;
        public static AllarenAppStartConfig Config { get; private set; }
        /// <summary>
        /// Writes the run's database diagnostics (with "-logs"); null otherwise.
        /// </summary>
        public static AllarenDbLogInterceptor DbLogInterceptor { get; private set; }

        public static ExecutionPlan CreateLoadPlan(AllarenAppStartConfig config)
        {
            Config = config;
            var plan = new ExecutionPlan();
            var command = config.StartCommand;
            var needsDatabase = command != AllarenStartCommand.CreateVersionFile && command != AllarenStartCommand.Rcp;
            var createsDatabase = command == AllarenStartCommand.CreateDb || command == AllarenStartCommand.CreateEmptyDb;

            plan.Steps.Add("Composing", () => ComposeExports(config));
            if (!needsDatabase)
                return plan;

            plan.Steps.Add("Connecting", () => Connect(config));
            if (createsDatabase)
                return plan;

            if (!string.IsNullOrEmpty(config.AllarenUserLogin))
                plan.Steps.Add("Logging in", () => LoginUser(config));
            return plan;
        }

        public static ExecutionPlan CreateSwitchUserPlan(AllarenAppStartConfig config)
        {
            return new ExecutionPlan();
        }

        /// <summary>
        /// Registers this station's session for the user now in context (tu_zalogowani).
        /// </summary>
        public static void ChangeUserIdOnDbSession()
        {
            DbManager.ExecuteNonQuery("INSERT INTO tu_zalogowani (zs_nazwa, p_idpracownika) VALUES ({0}, {1}) ON CONFLICT (zs_nazwa) DO UPDATE SET p_idpracownika = EXCLUDED.p_idpracownika, zs_od = now()",
                Zalledor.Data.Unmanaged.MConfig.GetKodStanowiska(), AllarenAppContext.UserID);
        }

        private static void ComposeExports(AllarenAppStartConfig config)
        {
            var catalog = new AggregateCatalog();
            catalog.Catalogs.Add(new AssemblyCatalog(typeof(AllarenAppLoader).Assembly));
            catalog.Catalogs.Add(new AssemblyCatalog(typeof(ApplicationComponentManager).Assembly));
            if (!config.LoadOnlyLogicAssemblies || config.StartCommand == AllarenStartCommand.Bot)
                AllarenPluginManager.LoadPlugins(catalog);
            ApplicationComponentManager.Manager = new ExportComponentManager(catalog);
            AllarenAppContext.Manager = ApplicationComponentManager.GetDefaultExportInstance<IAllarenAppContextManager>();
            if (config.Logs)
                DbLogInterceptor = new AllarenDbLogInterceptor(Path.Combine(ApplicationInfo.Folders.SessionDirectory, "db.log"));
        }

        private static void Connect(AllarenAppStartConfig config)
        {
            var builder = new NpgsqlConnectionStringBuilder
            {
                Host = config.DbAddress,
                Port = config.DbPort,
                Database = config.DbName,
                Username = config.DbUser,
                Password = config.DbUserPassEnc ? CryptographyHelper.Decrypt(config.DbUserPass) : config.DbUserPass,
            };
            DbManager.Initialize(builder.ConnectionString);
            // A lost connection shows the reconnect countdown (a window: not in console mode).
            if (!config.ConsoleMode)
                ReconnectingScreen.RegisterOnDbManager();
        }

        private static void LoginUser(AllarenAppStartConfig config)
        {
            var password = config.AllarenUserPassEnc ? CryptographyHelper.Decrypt(config.AllarenUserPass) : config.AllarenUserPass;
            AllarenAppContext.Manager.LoginUser(config.AllarenUserLogin, password, true, false);
            AllarenAppContext.UserLogin = config.AllarenUserLogin;
            ChangeUserIdOnDbSession();
            // The records the user's VPhone asks for open in the app's windows (not in console mode).
            if (!config.ConsoleMode)
                VPhoneRequests.Listen(AllarenAppContext.UserID);
        }
    }

    /// <summary>
    /// Appends diagnostic lines to the run's database log file.
    /// </summary>
    class AllarenDbLogInterceptor
    {
        private readonly string _fileName;

        public AllarenDbLogInterceptor(string fileName) => _fileName = fileName;

        public void WriteDiagnosticLine(string line)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_fileName));
            File.AppendAllText(_fileName, DateTime.Now.ToString("HH:mm:ss.fff ") + line + Environment.NewLine);
        }
    }
}
