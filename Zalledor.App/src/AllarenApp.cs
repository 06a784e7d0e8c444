/*
 * Starts and runs the desktop process. It turns command-line arguments or a config file into a
 * start config, loads the app under a loading screen or a blocking synchronization context, runs
 * the action chosen by the start command, and then cleans up. LoadApp builds an execution plan
 * whose command step stores a startup closure that runs a message loop. Run invokes that closure
 * inside one database link and then drains m_restartAction. RestartMainWindow closes the window
 * and queues a rebuild, which is how company, office, user and permission switches re-enter that
 * loop. The shared flags m_restarting and m_forceClose let the window close without asking the
 * user.
 */
using Zalledor.App.Bot;
using Zalledor.App.Bot.Controllers;
using Zalledor.App.Bot.Unmanaged;
using Zalledor.App.Bot.ViewModels;
using Zalledor.App.Resources;
using Zalledor.App.UI;
using Zalledor.App.Unmanaged;
using Zalledor.App.Windows;
using Zalledor.App.Windows.Internal;
using Zalledor.App.Windows.Services;
using Zalledor.Data;
using Zalledor.Data.DB;
using Zalledor.Data.DB.ServiceMode;
using Zalledor.Data.DT;
using Zalledor.Data.Unmanaged;
using Zalledor.Internal;
using Zalledor.Modules.Users.Unmanaged;
using Zalledor.Plugins;
using Zalledor.Security;
using Zalledor.Services;
using Zalledor.Services.Database.Initializers.Controllers;
using Zalledor.Services.Database.Initializers.ViewModels;
using Zalledor.Services.Database.ServiceMode.Controllers;
using Zalledor.Services.Database.ServiceMode.ViewModels;
using Zalledor.Settings;
using Zalledor.Threading;
using Zalledor.UI;
using Zalledor.UI.ComponentModel;
using Zalledor.UI.Diagnostics;
using Zalledor.UI.DV;
using Zalledor.UI.Forms;
using Zalledor.UI.Security.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media;
using FenraNix.DB;
using FenraNix.Threading;
using FenraNix.UI;
using FenraNix.UI.Components;
using FenraNix.UI.DevForms;
using FenraNix.UI.Threading;
using FenraNix.UI.WinForms;
using ELMEVEX.App.Windows;
using ELMEVEX.Data;
using ELMEVEX.Drawing;
using ELMEVEX.Forms;
using ELMEVEX.UI.Desktop;

#nullable disable
namespace Zalledor.App
{
  public static class AllarenApp
  {
    /// <summary>
    /// Uses the process start time rather than the time this class was initialized, so
    /// LogStartupTime measures from launch. Both this value and DateTime.Now are local times, so
    /// their difference is consistent.
    /// </summary>
    private static System.DateTime s_systemTimeWhenAppStarted = Process.GetCurrentProcess().StartTime;
    /// <summary>
    /// True only while RestartMainWindow closes the window, so OnMainAppWindowClosing allows the
    /// close without the exit question.
    /// </summary>
    private static bool m_restarting = false;
    /// <summary>
    /// True only while CloseMainWindow closes the window, for the same purpose as m_restarting.
    /// </summary>
    private static bool m_forceClose = false;
    /// <summary>
    /// Pending work that Run drains after each message loop ends. A null value ends the loop and
    /// leads to EndAppWork.
    /// </summary>
    private static Action m_restartAction;

    /// <summary>
    /// Set by CreateMainWindow. It is null before the first window exists and while a replacement
    /// window is being built.
    /// </summary>
    public static IAppMainWindow MainWindow { get; private set; }

    /// <summary>
    /// Only a launch by the starter proceeds. In console mode a foreign launcher returns silently;
    /// otherwise it gets an error message.
    /// </summary>
    public static void Run(string[] args)
    {
      AllarenAppStartConfig config = AllarenCommandLineParser.CreateStartArguments(args);
      if (!config.LauncherIsAllarenStarter)
      {
        if (!config.ConsoleMode)
          AllarenUIManager.ShowMessage(null, DataStateType.Error, Names.AllarenApp_UnknownLauncherException, null);
      }
      else
      {
        // In service mode the working directory becomes the assembly folder, so relative paths
        // such as those in LoadConfig and CreateAllarenVersionFile resolve there.
        if (config.IsWindowsServiceMode)
          Directory.SetCurrentDirectory(Path.GetDirectoryName(typeof (AllarenApp).Assembly.Location));
        AllarenApp.Run(config);
      }
    }

    /// <summary>
    /// LoadConfig returns null for an empty name or a file found in neither place; that null
    /// becomes an exception here.
    /// </summary>
    public static void Run(string configFileName)
    {
      AllarenAppStartConfig config = AllarenApp.LoadConfig(configFileName);
      if (config == null)
        throw new Exception(Names.AllarenApp_Run_Config_not_found);
      AllarenApp.Run(config);
    }

    /// <summary>
    /// If LoadApp returns false, which means the plan did not run to completion, nothing more
    /// happens. If the fatal handler returns after a load exception, action is still null, so the
    /// method returns just after SetAppLoaded.
    /// </summary>
    public static void Run(AllarenAppStartConfig config)
    {
      AllarenGuard.ArgumentNotNull(config, nameof (config));
      Action action = null;
      try
      {
        if (!AllarenApp.LoadApp(config, out action))
          return;
      }
      catch (Exception ex)
      {
        AllarenExceptionHandler.OnFatalAppException("AppLoad", ex, true);
      }
      ApplicationInfo.Initializer.SetAppLoaded();
      if (action == null)
        return;
      try
      {
        // One link spans the first run and every restart. The bag entry marks its connection
        // context as the main thread's.
        using (IDbLink dbLink = DbManager.CreateLink())
        {
          dbLink.ConnectionContext.Bag["MainThreadConnection"] = AllarenBoxes.True;
          action();
          // The action is cleared before it is invoked, so a restart queued during the invocation
          // is not overwritten. Example: the main loop ends after RestartMainWindow; its closure
          // builds the new window and stores that window's loop here; the next pass runs that
          // loop.
          while (AllarenApp.m_restartAction != null)
          {
            Action restartAction = AllarenApp.m_restartAction;
            AllarenApp.m_restartAction = null;
            restartAction();
          }
          // Runs only once no restart is pending, and still inside the link.
          AllarenApp.EndAppWork(config);
        }
      }
      catch (Exception ex)
      {
        AllarenExceptionHandler.OnFatalAppException("AppRun", ex, true);
      }
    }

    private static void EndAppWork(AllarenAppStartConfig config)
    {
      try
      {
        // This relies on the declared order of AllarenStartCommand. Only commands ordered at or
        // before Bot sign the user out. The database, version-file and Rcp commands go straight to
        // cleanup.
        if (config.StartCommand <= AllarenStartCommand.Bot)
          AllarenApp.OnUserSignOut();
        AllarenApp.StopServices();
        AllarenApp.OnAppCleanup();
      }
      catch
      {
      }
      // Runs even if sign-out, stopping or cleanup threw, because those errors are swallowed
      // above.
      AllarenLogger.Log(AllarenStandardLog.AllarenStopped);
      AllarenSessionManager.FinishSession(AllarenSessionEndReason.Normal, null);
    }

    /// <summary>
    /// Sets up process-wide handlers, culture, encodings and mode flags, and optionally the UI. It
    /// then appends one command-specific step to the loader's plan, and that step assigns startUp.
    /// The result is true only when the plan ran to completion. startUpAction can still be null,
    /// for example for LoadOnly, CreateVersionFile or Rcp, and Run then stops.
    /// </summary>
    private static bool LoadApp(AllarenAppStartConfig config, out Action startUpAction)
    {
      startUpAction = null;
      if (AllarenAppLoader.AppLoaded)
        throw new Exception(Names.AllarenApp_LoadApp_Allaren_has_been_already_loaded);
      AllarenAppInfo.MainWindowCloseRequested += (s, e) => AllarenApp.CloseMainWindow();
      // The calling thread becomes the main thread; the loading screen and every later message
      // loop run on it.
      ApplicationInfo.MainThread = Thread.CurrentThread;
      // Service mode shows nothing. If the UI display itself fails, the exception falls back to
      // the console or a plain MessageBox.
      AllarenExceptionHandler.InitializeExceptionHandlers(true, e =>
      {
        if (ApplicationInfo.IsWindowsServiceMode)
          return;
        try
        {
          AllarenUIManager.ShowException(null, e);
        }
        catch
        {
          if (config.ConsoleMode)
            Console.WriteLine(e.ToString());
          else
            System.Windows.Forms.MessageBox.Show(e.Message);
        }
      });
      // Registered before the load plan runs, so assemblies from plugins and the modules folder
      // can be found during loading.
      AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(AllarenApp.AssemblyResolve);
      AllarenApp.InitializeCulture();
      AllarenApp.InitializeCustomEncodings();
      AllarenApp.InitializeAppMode(config.StartCommand);
      ApplicationInfo.Initializer.SetProfileName(config.AllarenProfile);
      if (config.IsWindowsServiceMode)
        ApplicationInfo.Initializer.SetWindowsServiceMode();
      if (config.SafeMode)
        ApplicationInfo.Initializer.SetSafeMode();
      if (config.TestingMode)
        ApplicationInfo.Initializer.SetTestingMode();
      if (config.IgnorePatchCheck)
        ApplicationInfo.Initializer.SetStartedWithOtherAllarenVersion();
      if (config.NoLogs)
        ApplicationInfo.Initializer.SetNoLogs();
      Task.Run(new Action(AllarenSessionManager.CreateSessionFile));
      // Console and service runs never get a UI. When only logic assemblies are loaded, the Bot
      // command still initializes the UI because it shows a window.
      if (!config.ConsoleMode && !config.IsWindowsServiceMode && (!config.LoadOnlyLogicAssemblies || config.StartCommand == AllarenStartCommand.Bot))
        AllarenApp.InitializeUI();
      // The property is read only for whatever its getter sets up; its value is discarded.
      _ = ((IDTManagerPrivate) DTManager.Default).LogicalCallContextIdentifier;
      if (config.ConsoleMode || config.IsWindowsServiceMode)
        SynchronizationContext.SetSynchronizationContext(new BlockingSynchronizationContext());
      ServicePointManager.Expect100Continue = true;
      // The |= adds TLS 1.1 and 1.2 to whatever protocols were already enabled.
      ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
      // An empty launcher version skips the check. An unparsable version, or one below the
      // minimum, throws. Example: Version compares parts numerically, so 1.2 is below 1.10.
      if (!string.IsNullOrEmpty(config.LauncherVersion) && (!Version.TryParse(config.LauncherVersion, out Version launcherVersion) || launcherVersion < ApplicationInfo.GetAllarenStarterMinimalVersion()))
        throw new Exception(Names.AllarenApp_LoadApp_Aplikacja_Allaren_do_poprawnego_dzialania_wymaga_najnowszej_wersji_programu_Allaren_Starter_Prosimy_zaktualizowac_program_Allaren_Starter_i_ponowne_zalogowac_sie_do_aplikacji);
      // In with a single value is a check for the WinForms app type.
      if (!ApplicationInfo.IsWindowsServiceMode && !ApplicationInfo.AllarenAppType.In<AllarenAppType>(AllarenAppType.WinForms))
        AllarenUserModeManager.TryActivateFromClipboard();
      Action startUp = null;
      // Steps added below run after the loader's own steps.
      ExecutionPlan executionPlan1 = AllarenAppLoader.CreateLoadPlan(config);
      string title = null;
      // With LoadOnly no command step is added, so startUp stays null.
      if (!config.LoadOnly)
      {
        switch (config.StartCommand)
        {
          case AllarenStartCommand.Standard:
            title = Names.AllarenApp_PrepareToRunApp_Title;
            // A step named RunApp assigns the startup closure; an empty step with the same name
            // follows it.
            executionPlan1.Steps.Add(Names.AllarenApp_RunApp, () => startUp = AllarenApp.PrepareToRunApp(), new ExecutionStepOptions()
            {
              InvokeEnabled = true
            });
            executionPlan1.Steps.Add(Names.AllarenApp_RunApp, () => { }, new ExecutionStepOptions()
            {
              InvokeEnabled = true
            });
            break;
          case AllarenStartCommand.ReadAdoFilesData:
            title = Names.AllarenApp_PrepareToRunAppReader_Title;
            executionPlan1.Steps.Add(Names.AllarenApp_RunAppReader, () => startUp = AllarenApp.PrepareToRunAppReader(), new ExecutionStepOptions()
            {
              InvokeEnabled = true
            });
            executionPlan1.Steps.Add(Names.AllarenApp_RunAppReader, () => { }, new ExecutionStepOptions()
            {
              InvokeEnabled = true
            });
            break;
          case AllarenStartCommand.Bot:
            title = Names.AllarenApp_PrepareToRunAppBot_Title;
            executionPlan1.Steps.Add(Names.AllarenApp_RunAppBot, () => startUp = AllarenApp.PrepareToRunAppBot(config), new ExecutionStepOptions()
            {
              InvokeEnabled = true
            });
            break;
          case AllarenStartCommand.UpgradeDb:
            title = Names.AllarenApp_UpdateDb_Title;
            executionPlan1.Steps.Add(Names.AllarenApp_UpdateDb, () => startUp = AllarenApp.PrepareToUpgradeDb(), new ExecutionStepOptions()
            {
              InvokeEnabled = true
            });
            break;
          // Both database-creation commands share one preparation.
          case AllarenStartCommand.CreateDb:
          case AllarenStartCommand.CreateEmptyDb:
            title = Names.AllarenApp_CreateDb_Title;
            executionPlan1.Steps.Add(Names.AllarenApp_CreateDb, () => startUp = AllarenApp.PrepareToCreateDb(), new ExecutionStepOptions()
            {
              InvokeEnabled = true
            });
            break;
          case AllarenStartCommand.CreateVersionFile:
            title = Names.AllarenApp_CreateAllarenVersionFile_Title;
            // This step sets no startup action, so Run ends after loading.
            executionPlan1.Steps.Add(Names.AllarenApp_CreateAllarenVersion, new Action(AllarenApp.CreateAllarenVersionFile), null);
            break;
          // Only a title is set; no step is added, so startUp stays null.
          case AllarenStartCommand.Rcp:
            title = Names.AllarenApp_PrepareToRunAppRcp_Title;
            break;
        }
      }
      if (config.ConsoleMode || ApplicationInfo.IsWindowsServiceMode)
      {
        BlockingSynchronizationContext synchronizationContext = (BlockingSynchronizationContext) SynchronizationContext.Current;
        Task task = Task.Run(() => executionPlan1.Execute(synchronizationContext, CancellationToken.None));
        synchronizationContext.Wait(() => !task.IsCompleted);
      }
      else
      {
        using (AllarenAppLoadingScreen allarenAppLoadingScreen = new AllarenAppLoadingScreen())
        {
          allarenAppLoadingScreen.Action = (UIBackgroundAction) executionPlan1;
          allarenAppLoadingScreen.Parameters = config.GetAdditionalParametersString();
          // The loading screen's WinForms context is published once the screen is shown, so plan
          // steps and later code can post to it.
          allarenAppLoadingScreen.Shown += (s, e) => ApplicationInfo.SynchronizationContext = SynchronizationContext.Current;
          // The title is null when no command step was added; otherwise its [APPNAME] placeholder
          // becomes the product name.
          allarenAppLoadingScreen.Title = title?.Replace("[APPNAME]", ApplicationInfo.ProductName);
          allarenAppLoadingScreen.ShowDialog();
        }
      }
      // A UserException's message is appended after a newline; other exceptions add only the inner
      // exception.
      if (executionPlan1.Exception != null)
        throw new Exception(Names.AllarenApp_AppLoadException + (!(executionPlan1.Exception is UserException exception) ? "" : " \n" + exception.Message), executionPlan1.Exception);
      startUpAction = startUp;
      return executionPlan1.Status == ExecutionStatus.RanToCompletion;
    }

    /// <summary>
    /// Runs two independent best-effort steps, so a failure in the first still lets the temp folder
    /// be removed.
    /// </summary>
    private static void OnAppCleanup()
    {
      try
      {
        (string, Func<IList<IValueWithCaption>>) valueTuple = DatabaseRepository.DictionaryProvider.GetDictionaries().FirstOrDefault<(string, Func<IList<IValueWithCaption>>)>(x => x.Item1 == "Jezyki");
        // A missing dictionary yields a default tuple whose Item2 is null, and the language check
        // is skipped.
        if (valueTuple.Item2 != null)
        {
          IList<IValueWithCaption> captions = valueTuple.Item2();
          string language = AllarenDataHelper.TryChangeTypeDefault<string>(Microsoft.Win32.Registry.GetValue(ApplicationInfo.ApplicationRegistryRootKey + "\\Uruchamianie", "LangCS", null), null);
          // If the stored language matches no dictionary value, which includes an empty
          // dictionary, it is reset to "pl" so InitializeCulture gets a known value next time.
          if (captions.All<IValueWithCaption>(x => AllarenDataHelper.TryChangeTypeDefault<string>(x.Value, null) != language))
            Microsoft.Win32.Registry.SetValue(ApplicationInfo.ApplicationRegistryRootKey + "\\Uruchamianie", "LangCS", "pl");
        }
      }
      catch
      {
      }
      try
      {
        // Removes the vatmp folder under the temp path and its contents; a missing folder ends the
        // method.
        string path = Path.Combine(Path.GetTempPath(), "vatmp");
        if (!Directory.Exists(path))
          return;
        Directory.Delete(path, true);
      }
      catch
      {
      }
    }

    /// <summary>
    /// Commands other than these three, such as the database, version-file and Rcp commands, keep
    /// Normal mode.
    /// </summary>
    private static void InitializeAppMode(AllarenStartCommand startCommand)
    {
      AllarenAppMode allarenAppMode = AllarenAppMode.Normal;
      switch (startCommand)
      {
        case AllarenStartCommand.Standard:
          allarenAppMode = AllarenAppMode.Normal;
          break;
        case AllarenStartCommand.ReadAdoFilesData:
          allarenAppMode = AllarenAppMode.Reader;
          break;
        case AllarenStartCommand.Bot:
          allarenAppMode = AllarenAppMode.Bot;
          break;
      }
      ApplicationInfo.Initializer.SetAppMode(allarenAppMode);
    }

    /// <summary>
    /// Reads the same registry value that OnAppCleanup keeps valid. A missing or blank value falls
    /// back to "pl".
    /// </summary>
    private static void InitializeCulture()
    {
      string name = AllarenDataHelper.TryChangeTypeDefault<string>(Microsoft.Win32.Registry.GetValue(ApplicationInfo.ApplicationRegistryRootKey + "\\Uruchamianie", "LangCS", null), null);
      if (string.IsNullOrWhiteSpace(name))
        name = "pl";
      AllarenCultureManager.ChangeGlobalCulture(name);
    }

    private static void InitializeCustomEncodings()
    {
      // The provider answers only the names CustomEncodings recognizes; other requests are
      // answered by other providers.
      Encoding.RegisterProvider(new AllarenApp.CustomEncodings());
    }

    /// <summary>
    /// The main-thread dispatcher is set first, and the platform is handed to AllarenUIManager
    /// last, after every setting.
    /// </summary>
    private static void InitializeUI()
    {
      MainThreadManager.SetMainThreadDispatcher();
      UIPlatformSettings current = UIPlatformSettings.Current;
      // UI tasks are started through RunWithNewDbContext, so each gets a fresh database context.
      current.TaskFactory = new Func<Func<Task>, CancellationToken, Task>(AllarenTaskManager.RunWithNewDbContext);
      current.DefaultMenuPage = Zalledor.ResourcesClasses.Names.Fold;
      try
        {
          // SetCompatibleTextRenderingDefault throws if a window was already created; the empty
          // catch keeps that from stopping start-up.
          Application.EnableVisualStyles();
          Application.SetCompatibleTextRenderingDefault(false);
      }
            catch { }
      ELMEVEX.Forms.Navigator.DefaultFont = new Font("Tahoma", 8.25f);
      ELMEVEX.Forms.Navigator.DefaultIcon = Zalledor.UI.Core.Resources.Icons.allaren;
      DevFormsPlatform.Initialize();
      DevExpress.Utils.Drawing.Helpers.Win32SubclasserException.Allow = false;
      DevFormsPlatform instance = DevFormsPlatform.Instance;
      instance.DefaultLinkResolver = new Zalledor.UI.DefaultLinkResolver();
      instance.DefaultExceptionHandler = new AllarenApp.AllarenUIExceptionHandler();
      instance.ModelDescriptorResolver = new AllarenViewModelDescriptorResolver();
      UIFrameworkConfig.ListAttributeShowMenuDefault = true;
      UIPlatformIcons iconsManager = instance.Icons;
      // These names map to app icons. Any other name goes to the GetIcon resolver.
      iconsManager.SetIcon("Add", () => AllarenIcons.Plus);
      iconsManager.SetIcon("AddChild", () => AllarenIcons.TreeNode);
      iconsManager.SetIcon("Remove", () => AllarenIcons.Delete);
      iconsManager.SetIcon("ArrowUp", () => AllarenIcons.ArrowUp);
      iconsManager.SetIcon("ArrowDown", () => AllarenIcons.ArrowDown);
      iconsManager.SetIcon("Functions", () => AllarenIcons.Tools);
      iconsManager.RegisterResolver(new Func<string, object>(AllarenIcons.GetIcon));
      instance.RegisterPrintingMenu();
      // WPF rendering is forced to software for the whole process; a runtime without WPF (Mono)
      // has nothing to force, so the call is made apart from this method and may fail alone.
      try { new Action(() => RenderOptions.ProcessRenderMode = RenderMode.SoftwareOnly)(); } catch (FileNotFoundException) { }
      AllarenUIManager.Initializer.InitializePlatform(instance);
    }

    /// <summary>
    /// Standard mode: RunAppInner without reader settings.
    /// </summary>
    private static Action PrepareToRunApp() => AllarenApp.RunAppInner(false);

    /// <summary>
    /// Reader mode: RunAppInner with the larger-font and full-screen options.
    /// </summary>
    private static Action PrepareToRunAppReader() => AllarenApp.RunAppInner(true);

    /// <summary>
    /// Runs during the load step: services start and the main window is built and shown. The
    /// returned closure runs later from Run; it posts start-up work and then enters the form's
    /// message loop.
    /// </summary>
    private static Action RunAppInner(bool readerMode)
    {
      Task.Run(new Action(AllarenSessionManager.CreateSessionFile));
      AllarenApp.StartServices();
      // The larger reader font is applied before the window is built, so the window uses it.
      if (readerMode && AllarenSettings.CzytnikWiekszaCzcionnka)
        WinFormsPlatform.Instance.DefaultFont = new Font("Tahoma", 12f);
      IAppMainWindow appMainWindow = AllarenApp.CreateMainWindow(readerMode);
      Form form = (Form) appMainWindow.Target;
      return () =>
      {
        // The post runs once the loop below starts. It raises the form to full opacity, checks
        // versions and logs the start-up time.
        AllarenUIManager.Post(() =>
        {
          form.Opacity = 1.0;
          bool skip = false;
          if (!AllarenAppContext.DeveloperMode)
          {
            System.DateTime appVersion = ApplicationInfo.AllarenBuildVersion;
            System.DateTime dbVersion = DbManager.AllarenDatabaseVersion;
            // Developer mode skips this check. When the versions differ, a warning is posted and
            // the welcome dialog is skipped. When the app build is older than the database, the
            // first caption is chosen; otherwise the second.
            if (appVersion != dbVersion)
            {
              string caption = appVersion < dbVersion ? Names.AllarenApp_RunAppInner_Wersja_bazy_danych_jest_nowsza_od_wersji_programu : Names.AllarenApp_RunAppInner_Wersja_bazy_danych_jest_starsza_od_wersji_programu;
              AllarenUIManager.Post(100, () => AllarenUIManager.ShowMessage(form, DataStateType.Warning, caption, Zalledor.ResourcesClasses.Names.Warning));
              skip = true;
            }
          }
          AllarenApp.LogStartupTime();
          if (skip || !AllarenSettings.CzyPokazywacWiadomoscDniaPrzyStarcie())
            return;
          // Shown only when no version warning was raised and the start-up setting allows it.
          AllarenUIManager.Post(100, () => DialogManager.ShowDialog("CPowitalnaWiadomoscDniaD", null));
        });
        System.Windows.Forms.Application.Run(form);
      };
    }

    /// <summary>
    /// The manager is created and logging is enabled during the load step. In service mode there is
    /// no window: the closure enables the manager and pumps the blocking context for as long as the
    /// manager stays enabled, so disabling it ends Run.
    /// </summary>
    private static Action PrepareToRunAppBot(AllarenAppStartConfig config)
    {
      ApplicationInfo.Initializer.SetBotConfigFileName(config.ConfigFileName);
      Task.Run(new Action(AllarenSessionManager.CreateSessionFile));
      MBotManager manager = new MBotManager(config.ConfigFileName);
      manager.LogInterceptor = new BotLogFileInterceptor();
      manager.LogInterceptor.Enabled = true;
      manager.LogEnabled = true;
      if (ApplicationInfo.IsWindowsServiceMode)
        return () =>
        {
          manager.Enabled = true;
          ((BlockingSynchronizationContext) SynchronizationContext.Current).Wait(() => manager.Enabled);
        };
      BotViewModel viewModel = new BotViewModel(manager);
      BotController controller = new BotController();
      AllarenUIManager.IDynamicWindow window = AllarenUIManager.CreateDynamicWindow(viewModel, controller);
      window.ShowInTaskbar = false;
      // Closing is cancelled and the window hidden unless the controller's ForceClose is set, so
      // the bot keeps running with only the tray icon.
      window.Closing += (s, e) =>
      {
        e.Cancel = !controller.ForceClose;
        if (!e.Cancel)
          return;
        window.Hide();
      };
      return () =>
      {
        window.Prepare(false, true);
        Form form = (Form) window.Target;
        manager.Enabled = true;
        // The nested usings dispose the tray icon, window, view model and manager, in that order,
        // after the loop ends.
        using (manager)
        {
          using (viewModel)
          {
            using (window)
            {
              using (NotifyIcon notifyIcon = new NotifyIcon())
              {
                notifyIcon.Icon = ImageHelper.CreateIcon(Properties.Resources.bot_16x16);
                notifyIcon.Click += (s, e) => NativeWindowAPI.BringToForeground(((Form) window.Target).Handle);
                notifyIcon.Visible = true;
                // Truncated to 60 characters because NotifyIcon.Text throws for over-long text.
                notifyIcon.Text = viewModel.ToString().Truncate(60);
                AllarenUIManager.Post(() =>
                {
                  form.Opacity = 1.0;
                  AllarenApp.LogStartupTime();
                });
                Form target = (Form) window.Target;
                Application.Run(target);
              }
            }
          }
        }
      };
    }

    /// <summary>
    /// Each time the window is activated, clipboard activation is retried unless service mode is
    /// already on, and the view model refreshes.
    /// </summary>
    private static Action PrepareToCreateDb()
    {
      CreateDatabaseStructureViewModel viewModel = new CreateDatabaseStructureViewModel();
      CreateDatabaseStructureController controller = new CreateDatabaseStructureController();
      AllarenUIManager.IDynamicWindow window = AllarenUIManager.CreateDynamicWindow(viewModel, controller);
      return () =>
      {
        window.Prepare(false, true);
        Form form = (Form) window.Target;
        form.Activated += (s, e) =>
        {
          if (!AllarenUserModeManager.ServiceModeEnabled)
            AllarenUserModeManager.TryActivateFromClipboard();
          viewModel.Refresh();
        };
        using (window)
        {
          form.Opacity = 1.0;
          Form target = (Form) window.Target;
          Application.Run(target);
        }
      };
    }

    private static Action PrepareToUpgradeDb()
    {
      // Runs inside the load step, so anything it throws becomes the plan's exception, which
      // LoadApp rethrows.
      DbVersionManager.DemandUserUpgradePermission(AllarenAppContext.UserID);
      // The operation force-closes other applications and allows a retry, then runs the upgrade
      // plan from DbVersionManager.
      DbServiceModeOperation operation = new DbServiceModeOperation(Names.AllarenApp_UpgradeDb, new Func<Action<string>, CancellationToken, ExecutionPlan>(DbVersionManager.CreateUpgradeExecutionPlan))
      {
        Settings = {
          ForceCloseOtherApplications = true,
          AllowRetry = true
        }
      };
      DbServiceModeViewModel viewModel = new DbServiceModeViewModel(operation);
      DbServiceModeVersionUpgradeController controller = new DbServiceModeVersionUpgradeController();
      AllarenUIManager.IDynamicWindow window = AllarenUIManager.CreateDynamicWindow(viewModel, controller);
      return () =>
      {
        // Activation handling is the same as in PrepareToCreateDb.
        window.Prepare(false, true);
        Form form = (Form) window.Target;
        form.Activated += (s, e) =>
        {
          if (!AllarenUserModeManager.ServiceModeEnabled)
            AllarenUserModeManager.TryActivateFromClipboard();
          viewModel.Refresh();
        };
        using (window)
        {
          form.Opacity = 1.0;
          Form target = (Form) window.Target;
          Application.Run(target);
        }
      };
    }

    /// <summary>
    /// Writes two lines, the marker allaren_app and the build version, to package.info in the
    /// working directory. Any existing file is overwritten.
    /// </summary>
    private static void CreateAllarenVersionFile()
    {
      StringBuilder stringBuilder = new StringBuilder();
      stringBuilder.AppendLine("allaren_app");
      stringBuilder.Append(ApplicationInfo.AllarenBuildVersionString);
      File.WriteAllText("package.info", stringBuilder.ToString());
    }

    /// <summary>
    /// Measures from process start, so the time includes assembly loading and the loading screen.
    /// The value is stored in ticks, logged as a friendly string, and mirrored to the database log
    /// interceptor when one exists.
    /// </summary>
    private static void LogStartupTime()
    {
      TimeSpan timeSpan = System.DateTime.Now - AllarenApp.s_systemTimeWhenAppStarted;
      AllarenStatistics.SetAppLoadTicks(timeSpan.Ticks);
      AllarenLog log = AllarenLogger.BuildLog(AllarenStandardLog.AllarenStarted).Argument(AllarenStandardLogArgument.AppStartTime, timeSpan.ToShortFriendlyString()).Create();
      AllarenLogger.Log(log);
      AllarenAppLoader.DbLogInterceptor?.WriteDiagnosticLine(log.ToString());
    }

    /// <summary>
    /// Both static references are cleared while the new window is built and set to the view model
    /// only after Prepare. A custom app icon, when present, also replaces the navigator's and
    /// platform's default icons.
    /// </summary>
    private static IAppMainWindow CreateMainWindow(bool readerMode)
    {
      Zalledor.UI.Reports.ListReportManager.LoadPages();
      AllarenAppWindowVM windowViewModel = new AllarenAppWindowVM(readerMode);
      Icon icon = AllarenIconManager.GetCustomAppIcon();
      windowViewModel.AppMenuIcon = (object) icon ?? AllarenIcons.Allaren;
      if (icon != null)
      {
        windowViewModel.Icon = icon;
        Navigator.DefaultIcon = icon;
        AllarenUIManager.Platform.DefaultIcon = icon;
      }
      AllarenApp.MainWindow = null;
      AllarenAppInfo.MainWindow = null;
      AllarenUIManager.IDynamicWindow window = AllarenUIManager.CreateDynamicWindow(windowViewModel);
      windowViewModel.Services = window.Services;
      window.Prepare(false, true);
      IAppMainWindow mainWindow = AllarenApp.MainWindow = AllarenAppInfo.MainWindow = windowViewModel;
      Form form = (Form) window.Target;
      if (readerMode)
        form.WindowState = FormWindowState.Maximized;
      form.Show();
      // The ribbon is used through dynamic, so its member names are checked only at run time.
      dynamic ribbon = mainWindow.Ribbon;
      ribbon.Manager.UseF10KeyForMenu = false;
      if (readerMode)
        ribbon.FullScreen = true;
      if (readerMode && AllarenSettings.CzytnikWirtualnaKlawiatura)
      {
        VirtualKeyboard.ManyKeyboardsMode = true;
        VirtualKeyboard.AutoEnabled = true;
      }
      // The handle is registered before services and the close hook are added.
      MWinApp.SetMainWindowHandle(mainWindow.Handle);
      AllarenApp.PrepareMainWindow(readerMode, mainWindow);
      return mainWindow;
    }

    private static void PrepareMainWindow(bool readerMode, IAppMainWindow window)
    {
      window.Services.Add(new MainWindowCountdownService());
      window.Services.Add(new MainWindowSearchService());
      if (readerMode)
        window.Services.Add(new ReaderCodeListenerService());
      // OnMainAppWindowClosing returns false to keep the window open.
      window.Closing += (sender, args) => args.Cancel = !AllarenApp.OnMainAppWindowClosing();
    }

    /// <summary>
    /// Does not rebuild at once. It closes the window, which ends the current Application.Run, and
    /// queues the rebuild in m_restartAction for Run's loop. m_restarting covers only the Close
    /// call; the queued closure runs later.
    /// </summary>
    public static void RestartMainWindow(Action restarting, string title, bool restartServices)
    {
      if (AllarenApp.MainWindow == null)
        throw new InvalidOperationException(Names.AllarenApp_RestartMainWindow_There_is_no_MainWindow);
      AllarenApp.m_restarting = true;
      try
      {
        AllarenApp.MainWindow.Close();
        // Dispose is posted rather than called, so it runs after the current close handling has
        // returned on this thread. The window closed is passed with it: the post may not run until
        // the loading screen's loop, when MainWindow is already the new window.
        SynchronizationContext.Current.Post(x => ((IAppMainWindow) x).Dispose(), AllarenApp.MainWindow);
        AllarenApp.m_restartAction = () =>
        {
          Action action = null;
          // A full collection and finalizer wait run before the new window is built, so objects
          // left by the old window are released first. (No full-GC notification is registered, so
          // waiting for one returns at once on .NET and is not implemented on Mono: it is left out.)
          GC.Collect();
          GC.WaitForPendingFinalizers();
          restarting?.Invoke();
          // The services start again in the switched context.
          if (restartServices)
          {
            AllarenApp.StopServices();
            AllarenApp.StartServices();
          }
          // The user's skin is restored before the switch plan builds the new window.
          DvSkinManager.CurrentSkin = DvSkinManager.UserSkin;
          // The switch-user plan is built from the stored start config, and the window rebuild is
          // appended as its last step.
          ExecutionPlan executionPlan = AllarenAppLoader.CreateSwitchUserPlan(AllarenAppLoader.Config);
          executionPlan.Steps.Add(Names.AllarenApp_RunApp, () => action = AllarenApp.RestartMainWindowCore(), new ExecutionStepOptions()
          {
            InvokeEnabled = true
          });
          if (AllarenAppLoader.Config.ConsoleMode)
          {
            // Console mode runs the plan on this thread with no synchronization context.
            executionPlan.Execute(null, CancellationToken.None);
          }
          else
          {
            using (AllarenAppLoadingScreen allarenAppLoadingScreen = new AllarenAppLoadingScreen())
            {
              allarenAppLoadingScreen.Title = title;
              AllarenUIManager.ShowProgress(allarenAppLoadingScreen, executionPlan, false);
            }
          }
          // This stores the new window's run loop as the next restart action, which Run then
          // executes. If the plan did not reach the RunApp step, action stays null and the loop
          // ends. A restart asked for from the new window while the loading screen's loop still
          // ran (it closed that window) is kept in its place.
          AllarenApp.m_restartAction = AllarenApp.m_restartAction ?? action;
        };
      }
      catch (Exception ex)
      {
        // Errors are shown, not rethrown. Whether a restart stays queued depends on where the
        // failure happened.
        AllarenUIManager.ShowException(null, ex);
      }
      finally
      {
        AllarenApp.m_restarting = false;
      }
    }

    /// <summary>
    /// The app's services: the database ping, whose times the status bar shows.
    /// </summary>
    private static void StartServices() => new Zalledor.Services.Net.DbPingService().Start();

    /// <summary>
    /// Stops each service in the Service.Services registry, which includes the ping started by
    /// StartServices.
    /// </summary>
    private static void StopServices()
    {
      foreach (ELMEVEX.Threading.Service service in ELMEVEX.Threading.Service.Services)
        service.Stop();
    }

    /// <summary>
    /// Reader mode is taken from the app mode set at load, so a rebuilt window keeps the same mode.
    /// </summary>
    private static Action RestartMainWindowCore()
    {
      IAppMainWindow mainWindow = AllarenApp.CreateMainWindow(ApplicationInfo.AllarenAppMode == AllarenAppMode.Reader);
      return () =>
      {
        Form form = (Form) mainWindow.Target;
        form.Opacity = 1.0;
        Application.Run(form);
      };
    }

    /// <summary>
    /// Raised through MainWindowCloseRequested. m_forceClose is reset in finally even if Close
    /// throws.
    /// </summary>
    public static void CloseMainWindow()
    {
      if (AllarenApp.MainWindow == null)
        return;
      AllarenApp.m_forceClose = true;
      try
      {
        AllarenApp.MainWindow.Close();
      }
      finally
      {
        AllarenApp.m_forceClose = false;
      }
    }

    /// <summary>
    /// Only a Yes answer allows closing; No and Cancel both keep the window open.
    /// </summary>
    private static bool OnMainAppWindowClosing()
    {
      return AllarenApp.m_restarting || AllarenApp.m_forceClose || AllarenUIManager.ShowMessageBox(Names.AllarenApp_AppExitQuestion, AllarenAppInfo.ProductName, MessageBoxButtons.YesNoCancel) == DialogResult.Yes;
    }

    /// <summary>
    /// The restart closure switches the company in the call context, then stores it for the user's
    /// row, with the values passed as placeholders. Services restart.
    /// </summary>
    internal static void SwitchCompany(int companyId)
    {
      AllarenApp.RestartMainWindow(() =>
      {
        using (IContextDataSwitcher dataSwitcher = LogicalContext.GlobalContextSwitcherFactory())
        {
          dataSwitcher.CentralaID = companyId;
          dataSwitcher.SwitchInCallContext(false);
        }
        DbManager.ExecuteNonQuery("UPDATE tm_hasla SET tm_centrala={0},tm_oddzial=NULL FROM tb_pracownicy AS p WHERE p.p_idpracownika={1} AND tm_login = p.p_login", new object[2]
        {
          companyId,
          AllarenAppContext.UserID
        });
      }, Names.AllarenApp_SwitchCompany, true);
    }

    /// <summary>
    /// The office is written as the number or NULL at the array element chosen by
    /// CompanyTableIndex. Example: office 7 at index 2 gives tm_oddzial[2]=7; null gives
    /// tm_oddzial[2]=NULL.
    /// </summary>
    internal static void SwitchCompanyOffice(int? companyOfficeId)
    {
      AllarenApp.RestartMainWindow(() =>
      {
        using (IContextDataSwitcher dataSwitcher = LogicalContext.GlobalContextSwitcherFactory())
        {
          dataSwitcher.OddzialID = companyOfficeId;
          dataSwitcher.SwitchInCallContext(false);
        }
        string str = companyOfficeId.HasValue ? companyOfficeId.Value.ToString() : "NULL";

        DbManager.ExecuteNonQuery($"UPDATE tm_hasla SET tm_oddzial[{AllarenAppContext.CompanyTableIndex}]={str} FROM tb_pracownicy AS p WHERE p.p_idpracownika={AllarenAppContext.UserID} AND tm_login = p.p_login");
      }, "Przełączanie oddziału ...", true);
    }

    /// <summary>
    /// The old user is signed out while the old context is still active, before the context switch
    /// and login.
    /// </summary>
    internal static void SwitchUser(int userId)
    {
      AllarenApp.RestartMainWindow(() =>
      {
        AllarenApp.OnUserSignOut();
        using (IContextDataSwitcher dataSwitcher = LogicalContext.GlobalContextSwitcherFactory())
        {
          dataSwitcher.UserID = userId;
          dataSwitcher.RealUserID = userId;
          dataSwitcher.SwitchInCallContext(false);
        }
        AllarenAppContext.OnUserLogin(userId);
        AllarenAppLoader.ChangeUserIdOnDbSession();
        // The requests of the user's VPhone follow the user signed in (not in console mode).
        if (!AllarenAppLoader.Config.ConsoleMode)
          VPhoneRequests.Listen(userId);
      }, Names.AllarenApp_SwitchUser, true);
    }

    /// <summary>
    /// Only the effective user changes; the real user ID is kept, and there is no sign-out or
    /// login.
    /// </summary>
    internal static void TakeUserPermissions(int userId)
    {
      AllarenApp.RestartMainWindow(() =>
      {
        int realUserId = AllarenAppContext.RealUserID;
        using (IContextDataSwitcher dataSwitcher = LogicalContext.GlobalContextSwitcherFactory())
        {
          dataSwitcher.UserID = userId;
          dataSwitcher.RealUserID = realUserId;
          dataSwitcher.SwitchInCallContext(false);
        }
      }, Names.AllarenApp_TakeUserPermissions, true);
    }

    /// <summary>
    /// Skipped when no user is signed in (ID zero or less). The delete for this workstation is
    /// queued, the closed log is committed, and link.Force is called before user-work tracking
    /// stops.
    /// </summary>
    private static void OnUserSignOut()
    {
      if (AllarenAppContext.UserID <= 0)
        return;
      using (IDbLink link = DbManager.CreateLink())
      {
        link.DelayedBatchExecute("DELETE FROM tu_zalogowani WHERE zs_nazwa={0}", MConfig.GetKodStanowiska());
        AllarenLogger.BuildLog(AllarenStandardLog.AllarenClosed).Argument(AllarenStandardLogArgument.Ip, DbManager.ClientIp.ToString()).Argument(AllarenStandardLogArgument.Version, ApplicationInfo.AllarenBuildVersionWithPatchString).Commit();
        link.Force();
        MUserWorkHelper.Stop();
      }
    }

    /// <summary>
    /// Tries the name as given, then under ..\#Connections\ relative to the working directory.
    /// Example: a missing main.xml is retried as ..\#Connections\main.xml. Neither existing gives
    /// null; a config without DbName throws.
    /// </summary>
    public static AllarenAppStartConfig LoadConfig(string configFileName)
    {
      if (string.IsNullOrEmpty(configFileName))
        return null;
      AllarenAppStartConfig config = null;
      try
      {
        if (File.Exists(configFileName))
        {
          config = ModelManager<AllarenAppStartConfig>.FromFile(configFileName);
        }
        else
        {
          configFileName = "..\\#Connections\\" + configFileName;
          if (File.Exists(configFileName))
            config = ModelManager<AllarenAppStartConfig>.FromFile(configFileName);
        }
      }
      catch (FileNotFoundException ex)
      {
        throw new Exception(Names.AllarenApp_LoadConfig_Invalide_config, ex);
      }
      if (config != null && string.IsNullOrEmpty(config.DbName))
        throw new Exception(Names.AllarenApp_LoadConfig_Invalide_config);
      return config;
    }

    internal static System.Reflection.Assembly AssemblyResolve(object sender, ResolveEventArgs args)
    {
      if (args.Name.Contains(".resources,"))
        return null;
      System.Reflection.Assembly temporaryResolverAssembly = AllarenPluginManager.TemporaryAssemblyResolver?.Invoke(sender, args);
      if (temporaryResolverAssembly != null)
      {
        return temporaryResolverAssembly;
      }
      System.Reflection.Assembly pluginResolverAssembly = AllarenPluginManager.AssemblyResolver?.Invoke(sender, args);
      if (pluginResolverAssembly != null)
      {
        return pluginResolverAssembly;
      }
      AssemblyName assemblyName = new AssemblyName(args.Name);
      string path = Path.Combine(ApplicationInfo.Folders.ApplicationStartup, assemblyName.Name + ".dll");
      if (File.Exists(path))
        return System.Reflection.Assembly.LoadFile(path);
      path = Path.Combine(ApplicationInfo.Folders.ApplicationStartup, "modules", assemblyName.Name + ".dll");
      if (File.Exists(path))
        return System.Reflection.Assembly.LoadFile(path);
      return null;
    }

    /// <summary>
    /// The object browser is allowed only in service mode.
    /// </summary>
    private class AllarenUIExceptionHandler : WinFormsDefaultExceptionHandler
    {
      protected override bool AllowObjectBrowser => AllarenAppContext.ServiceMode;

      protected override bool AllowCustomExceptionProperties => true;

      protected override IUICommandResult CreateShowExceptionHelpCommand(
        UIAppContext appContext,
        object context,
        Exception exception,
        out string showHelpTitle)
      {
        // A permission exception with at least one valid key or record offers a permission-request
        // window. Otherwise, logs captured for the exception offer a log window; failing both, the
        // base help applies.
        if (exception is Zalledor.Security.PermissionException permissionException)
        {
          List<PermissionKey> permissionKeys = permissionException.Rule.GetAllKeys().Where<PermissionKey>(x => x.IsValid).ToList<PermissionKey>();
          IList<IRecordInfo> records = permissionException.Rule.GetAllRecords();
          if (permissionKeys.Count > 0 || records.Count > 0)
          {
            showHelpTitle = Zalledor.App.Resources.Names.PermissionsRequest;
            return new UIAction(() => UICommand.ShowWindow(new PermissionRequestViewModel()
            {
              Keys = permissionKeys,
              Records = records
            }));
          }
        }
        AllarenLogScope logScope = AllarenExceptionHandler.GetLogScope(exception);
        if (logScope != null && logScope.Logs.Count > 0)
        {
          showHelpTitle = Zalledor.UI.Core.Resources.Names.Logs;
          return new UIAction(() => UICommand.ShowWindow(new LocalLogsViewModel(logScope.Logs)));
        }
        return base.CreateShowExceptionHelpCommand(appContext, context, exception, out showHelpTitle);
      }
    }

    /// <summary>
    /// Maps names such as cp1250 to windows-1250: the name must start with cp12 and be six
    /// characters long, and Substring(4) gives the last two digits. Code page numbers return null,
    /// leaving them to other providers.
    /// </summary>
    private class CustomEncodings : EncodingProvider
    {
      public override Encoding GetEncoding(int codepage) => null;

      public override Encoding GetEncoding(string name)
      {
        return name.StartsWith("cp12") && name.Length == 6 ? Encoding.GetEncoding("windows-12" + name.Substring(4)) : null;
      }
    }
  }
}
