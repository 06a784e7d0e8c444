/*
 * Entry point: prepares UI rendering and exception handling, reads command-line settings, then
 * under a per-context mutex initializes the database, employee data and permitted features before
 * running the application. Only one instance per main context proceeds; a second one returns.
 * Database setup runs first because it sets the access flags that decide whether VoIP and chat are
 * initialized. An assembly resolver loads dependencies from the parent of the program directory or
 * from a library subfolder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using Ozeki.Common;
using FenraNix.DB.Postgres;
using FenraNix.UI.DevForms;
using VPhone.Data;
using VPhone.Data.Allaren;
using VPhone.Framework;
using VPhone.Framework.Data;
using VPhone.Framework.Diagnostics;
using VPhone.Framework.Runtime;
using VPhone.Framework.Threading;
using VPhone.Logic;
using VPhone.Logic.Chat;
using VPhone.Logic.Media;
using VPhone.Logic.Voip;
using VPhone.Models;
using VPhone.ResourcesClasses;
using VPhone.Settings;
using VPhone.Windows;
using ThreadState = System.Threading.ThreadState;


namespace VPhone {
    partial class Program {
        /// <summary>
        /// WPF requires the UI thread to be single-threaded apartment.
        /// </summary>
        [STAThread]
        public static void Main(string[] args) {
            // Registered in a separate method before MainCore is called, so the handler exists
            // before MainCore needs its dependencies loaded.
            RegisterAssemblyResolver();
            MainCore(args);
        }

        public static void MainCore(string[] args) {
            System.Windows.Forms.Application.EnableVisualStyles();
            System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
            DevFormsPlatform.Initialize();
            // Forces software rendering for every window in the process.
            RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;

            // If the regular exception dialog itself fails, a plain message box shows the text
            // instead.
            AllarenExceptionHandler.InitializeExceptionHandlers(false, e => {
                try {
                    AllarenUIManager.ShowException(null, e);
                }
                catch {
                    System.Windows.MessageBox.Show(e.Message);
                }
            });

            LogManager.Log(null, Names.ProgramiInitializing);

            try {
                // A false result is turned into an exception so it is reported through the same
                // dialog, after which the program exits.
                if (!ApplicationInfo.Initialize(new CommandLineArgumentCollection(args)))
                    throw new Exception(ExceptionNames.ConnectionArgumentException);
            }
            catch (Exception e) {
                AllarenUIManager.ShowException(null, e);
                return;
            }

            // A second instance for the same context gets no handle and returns, then exits
            // through Environment.Exit below.
            using (var m = new ApplicationMutex(typeof(Program).Assembly, ApplicationInfo.MainContext, ApplicationMutexInstanceLevel.Local)) {
                if (!m.HasHandle)
                    return;

                try {
                    LogManager.Log(null, Names.DatabaseInitializing);
                    InitializeDatabase();
                    LogManager.Log(null, Names.DatabaseInitialized);
                    InitializeAllarenData();

                    if (CanAccessVoip) {
                        LogManager.Log(null, Names.VoipInitializing);
                        InitializeVoip();
                        LogManager.Log(null, Names.VoipInitialized);
                    }

                    if (CanAccessChat) {
                        LogManager.Log(null, Names.ChatInitializing);
                        InitializeChat();
                        LogManager.Log(null, Names.ChatInitialized);
                    }

                    ApplicationStatus.Initialize();

                    LogManager.Log(null, Names.Starting);
                    MainInner();
                }
                catch (Exception e) {
                    AllarenExceptionHandler.OnFatalAppException("AppLoad", e, true);
                }
            }

            // Ends the process outright, which also stops background tasks that are still running.
            Environment.Exit(0);
        }

        private static void RegisterAssemblyResolver() {
            // Removing first keeps the handler from being attached twice if this runs again.
            AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
        }
        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args) {
            var comaIndex = args.Name.IndexOf(",", StringComparison.CurrentCulture);
            var assemblyName = comaIndex > 0 ? args.Name.Substring(0, comaIndex) : args.Name;
            // Satellite resource assemblies are not searched for; returning null lets the runtime
            // handle them.
            if (assemblyName.EndsWith(".resources"))
                return null;

            // Searches the parent of the executable's folder, not the folder itself.
            var directory = Path.GetDirectoryName(Path.GetDirectoryName(typeof(Program).Assembly.Location));
            var path = Path.GetFullPath(Path.Combine(directory, $"{assemblyName}.dll"));
            if (File.Exists(path))
                return Assembly.LoadFile(path);

            path = Path.GetFullPath(Path.Combine(directory, "Libraries", "DevExpress", "19.2", $"{assemblyName}.dll"));
            if (File.Exists(path))
                return Assembly.LoadFile(path);

            // Null lets the original load failure go ahead.
            return null;
        }

        public static System.Windows.Threading.Dispatcher CurrentDispatcher { get; internal set; }
    }
}
