using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Threading;

using Foundation.AI.MarkItDown;
using Foundation.AI.MarkItDown.Pdf;
using Foundation.AI.MarkItDown.Office;
using Foundation.AI.MarkItDown.Media;
using Foundation.AI.Rag;
using Foundation.AI.Embed;
using Foundation.AI.VectorStore;
using Foundation.AI.VectorStore.Zvec;
using Foundation.Shell.Ui.Localization;
using Foundation.Shell.Ui.Search;
using Foundation.Shell.Ui.Tags;

using Microsoft.Extensions.DependencyInjection;

namespace Foundation.Shell.Ui;

public partial class App : Application
{
    /// <summary>
    /// Cancelled and disposed in OnAppExit; WarmupService receives its token, so background warmup
    /// stops when the process exits.
    /// </summary>
    private readonly CancellationTokenSource _appLifetime = new();

    /// <summary>
    /// Set from the command line or from a redirected launch, and read by the windows that are
    /// spawned afterwards. A later redirect overwrites the value.
    /// </summary>
    public static string? LeftPathArg { get; private set; }

    public static string? RightPathArg { get; private set; }

    /// <summary>
    /// Set only by --background or -b. It suppresses both the splash and the first window, and a
    /// secondary launch with this flag sends nothing to the primary.
    /// </summary>
    public static bool BackgroundLaunch { get; private set; }

    /// <summary>
    /// Null until InitializeSubsystems has finished, and reset to null if that method fails, so
    /// every reader must handle null.
    /// </summary>
    public static IServiceProvider? Services { get; private set; }

    public static SearchIndex? SharedSearchIndex { get; private set; }

    /// <summary>
    /// This can drop back to false after registration succeeded, when resolving the RAG service
    /// throws.
    /// </summary>
    public static bool IsSemanticEnabled { get; private set; }

    public static IndexWatcherService? SharedWatcher { get; private set; }

    private TrayManager? _tray;
    private GlobalHotkey? _hotkey;

    /// <summary>
    /// When true, ShutdownMode stays OnExplicitShutdown, so closing the last window leaves the
    /// process running.
    /// </summary>
    public static bool IsTrayHosted { get; private set; }

    // ~ Startup / exit ---------------------------------------------------------------------

    private static bool TryRegisterSemanticStack(ServiceCollection services)
    {
        // A missing or unreadable settings file disables the semantic stack instead of failing
        // startup.
        UiSettings settings;
        try { settings = SettingsStore.Load() ?? new UiSettings(); }
        catch { return false; }

        var resolved = SemanticDefaults.ResolveModelPath(settings.SemanticModelPath);
        // With no model file nothing is registered, and the caller continues with FTS only.
        if (string.IsNullOrEmpty(resolved) || !File.Exists(resolved))
            return false;

        var tokenizer = SemanticDefaults.ResolveTokenizerPath(settings.SemanticTokenizerPath);
        var dbPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "Foundation.Shell", "vectors");
        // CreateDirectory succeeds when the folder already exists, so repeated launches need no
        // check first.
        Directory.CreateDirectory(dbPath);

        // An empty tokenizer path becomes null, so it is not passed on as an empty path.
        var embedConfig = new OnnxEmbeddingConfig { ModelPath = resolved, TokenizerPath = string.IsNullOrEmpty(tokenizer) ? null : tokenizer };
        var vecConfig = new ZvecVectorStoreConfig { BasePath = dbPath };
        services.AddSingleton(embedConfig);
        services.AddSingleton(vecConfig);
        // Copies the values from embedConfig, so the embedding options match the singleton
        // registered above.
        services.AddOnnxEmbedding(c => { c.ModelPath = embedConfig.ModelPath; c.TokenizerPath = embedConfig.TokenizerPath; });
        // Registered as a factory, so the store is built only when something resolves
        // IVectorStore.
        services.AddSingleton<IVectorStore>(_ => new ZvecVectorStore(vecConfig));
        services.AddRag();
        return true;
    }

    protected override void OnStartup(StartupEventArgs e)
    {
        // These handlers are attached before any other startup work, so failures during logger
        // setup or argument parsing are still logged.
        DispatcherUnhandledException += (_, args) =>
        {
            try
            {
                Logger.GetCommonLogger()?.LogError($"[App] DispatcherUnhandledException: {args.Exception.GetType().FullName}: {args.Exception.Message}\n{args.Exception}");
                MessageBox.Show(
                    $"Unhandled UI exception:\n\n{args.Exception.GetType().Name}: {args.Exception.Message}\n\n{args.Exception.StackTrace}",
                    "File Shell — unhandled exception",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
            catch { }
            // Marking the exception handled keeps the app alive after the user has seen the
            // message box.
            args.Handled = true;
        };
        AppDomain.CurrentDomain.UnhandledException += (_, args) =>
        {
            try
            {
                if (args.ExceptionObject is Exception ex)
                    Logger.GetCommonLogger()?.LogError($"[App] AppDomain UnhandledException (terminating={args.IsTerminating}): {ex.GetType().FullName}: {ex.Message}\n{ex}");
                // On a terminating exception the log is flushed now, because OnAppExit will not
                // run.
                if (args.IsTerminating)
                    Logger.TerminateApplicationLogging();
            }
            catch { }
        };
        TaskScheduler.UnobservedTaskException += (_, args) =>
        {
            try
            {
                Logger.GetCommonLogger()?.LogError($"[App] UnobservedTaskException: {args.Exception.GetType().FullName}: {args.Exception.Message}\n{args.Exception}");
                // Observing the exception stops it from escalating when the task is garbage
                // collected.
                args.SetObserved();
            }
            catch { }
        };

        // Initialize minimal infrastructure SYNCHRONOUSLY (logging + args + theme) so the first
        // window can materialize; the heavier engine + DI work is deferred and shown by the
        // splash window for the launch context.
        try
        {
            var logDir = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Foundation.Shell", "Log");

            // File-only logger so daily visits don't spawn a console window.
            var fileOnlyLogger = new Logger
            {
                FileName = "shell-ui",
                Directory = logDir,
                Level = Logger.LogLevels.Trace,
                ConsoleWriteLevel = Logger.LogLevels.Error,
            };
            Logger.SetCommonLogger(fileOnlyLogger);
            fileOnlyLogger.LogSystem("Foundation.Shell.Ui starting");
        }
        catch { /* logger failure is never fatal for the UI */ }

        // TryParseArgs always returns true, so only helpRequested changes the outcome here.
        if (TryParseArgs(e.Args, out var helpRequested))
        {
            if (helpRequested)
            {
                ShowUsage();
                // Shutdown runs before single-instance registration, so a --help launch never
                // takes the primary slot.
                Shutdown();
                return;
            }
        }

        // On a secondary launch `--background`, exit silently if the primary is already
        // running. The pre-login autorun should NEVER pop a second window for an
        // already-open app.
        if (!SingleInstance.TryBecomePrimary())
        {
            // A background launch that finds a primary already running exits silently without
            // forwarding anything.
            if (!BackgroundLaunch)
            {
                var args = new System.Collections.Generic.List<string>();
                if (!string.IsNullOrEmpty(LeftPathArg)) args.Add(LeftPathArg);
                if (!string.IsNullOrEmpty(RightPathArg)) args.Add(RightPathArg);
                // An empty list is still sent, and the primary treats it as a bare wake-up that
                // opens a default window.
                SingleInstance.SendToPrimary(args);
            }
            Shutdown();
            return;
        }

        // Listen for arg-bearing secondary launches (Send to Left/Right pane scenario).
        SingleInstance.StartServer(OnRedirectedLaunch);
        // Release is registered only after this process has become primary.
        Exit += (_, _) => SingleInstance.Release();

        WindowChrome.Initialize();

        UiSettings? settings = null;
        try
        {
            // If Load throws, settings stays null. The culture call below then receives null and
            // follows the OS culture.
            settings = SettingsStore.Load();
            ThemeManager.Apply(settings.Theme);
        }
        catch (Exception ex)
        {
            Logger.GetCommonLogger().LogWarning("[App] Theme load failed; falling back to Auto: " + ex.Message);
            ThemeManager.Apply(Foundation.Shell.Ui.ThemeMode.Auto);
        }

        // Apply the saved UI language override (or follow the OS culture when null) before
        // any window materializes, so the first window paints in the user's chosen language.
        try
        {
            // This must run before any window is created, because the window strings are resolved
            // in the chosen culture.
            Foundation.Shell.Ui.Localization.LocalizationManager.Instance.SetCulture(settings?.UiCulture);
        }
        catch (Exception ex)
        {
            Logger.GetCommonLogger().LogWarning("[App] UI culture apply failed; falling back to OS culture: " + ex.Message);
        }

        Exit += OnAppExit;

        base.OnStartup(e);

        // Tray-host mode: a silent re-invocation at Windows logon should NOT pop a window.
        // The engine init runs in the background; the first window appears only when the
        // user uses the tray icon or the global hotkey.
        if (BackgroundLaunch)
        {
            // Fire-and-forget. The method catches and logs its own failures.
            RunBackgroundStartupAsync(settings);
            return;
        }

        // ~ Foreground launch (normal user invocation) -> show a splash while the engine attaches
        ShutdownMode = ShutdownMode.OnExplicitShutdown;

        SplashWindow? splash = null;
        try { splash = new SplashWindow(); splash.Show(); }
        catch (Exception ex)
        {
            // Splash is cosmetic; never let it block startup.
            Logger.GetCommonLogger().LogWarning("[App] Splash failed to show (continuing without it): " + ex.Message);
        }

        // Not awaited, so OnStartup returns and the dispatcher can pump messages for the splash.
        _ = RunStartupSequenceAsync(splash, settings);
    }

    /// <summary>
    /// Heavy synchronous work — builds the DI container, the SearchIndex, the optional
    /// semantic stack, and the file-watcher service. Runs on a thread-pool thread so the
    /// UI thread never touches DI / SQLite / embedder.
    /// </summary>
    private static void InitializeSubsystems()
    {
        // Every failure in here leaves the static services null or disabled, and the app falls
        // back to filename-only search.
        try
        {
            var services = new ServiceCollection();
            services.AddMarkItDown();
            services.AddMarkItDownPdf();
            services.AddMarkItDownOffice();
            services.AddMarkItDownMedia();

            // Optional semantic indexing path. The embedder is registered only when the
            // configured model file actually exists; the basic FTS index is independent and
            // must survive the semantic path being unavailable.
            var semanticEnabled = TryRegisterSemanticStack(services);

            Services = services.BuildServiceProvider();
            // The search index is created even when the semantic stack is off, because FTS does
            // not depend on it.
            SharedSearchIndex = new SearchIndex(SearchIndex.DefaultDbPath());

            // Record whether semantic was wired so the UI can tell the user instead of a
            // silent FTS-only fallback.
            IsSemanticEnabled = semanticEnabled;

            // Wire SPI services into the shell's content indexing and search layers.
            var markItDown = Services.GetService<IMarkItDown>();
            IRagService? ragService = null;
            try
            {
                ragService = Services.GetService<IRagService>();
            }
            catch (Exception ex)
            {
                // Embedder/vector store failed during DI resolve. Flip IsSemanticEnabled so
                // the rest of the app sees the truth, then still wire content indexing —
                // it does not depend on the vector stack.
                IsSemanticEnabled = false;
                Logger.GetCommonLogger().LogError("[App] RAG service failed to resolve; semantic search disabled, FTS continues: " + ex.Message);
            }

            // The watcher and indexer are created only when MarkItDown resolves; otherwise content
            // indexing stays off.
            if (markItDown != null)
            {
                var indexer = new SearchIndexer(SharedSearchIndex, markItDown, ragService, "shell-content");
                SharedWatcher = new IndexWatcherService(SharedSearchIndex, indexer);
                SharedWatcher.StartFromPersistedRoots();
            }
        }
        catch (Exception ex)
        {
            // Optional services failed to initialize — disable content indexing and let
            // filename search carry on.
            Logger.GetCommonLogger().LogError("[App] Search/semantic stack failed to register; falling back to filename-only mode: " + ex.Message);
            // Everything is reset together, so no caller sees a half-built state, such as Services
            // set but SharedSearchIndex missing.
            Services = null;
            SharedSearchIndex = null;
            IsSemanticEnabled = false;
            SharedWatcher = null;
        }

        // Tag store + one-shot migration. Non-fatal.
        try
        {
            // This runs even when the search block above failed, because tags do not depend on it.
            var store = new CompositeTagStore();
            TagAssignmentIndex.Install(store);
            TagMigration.RunIfNeeded(store);
        }
        catch (Exception ex)
        {
            Logger.GetCommonLogger().LogWarning("[App] Tag store install / migration failed (non-fatal): " + ex.Message);
        }
    }

    private async System.Threading.Tasks.Task RunStartupSequenceAsync(SplashWindow? splash, UiSettings? settings)
    {
        // Lets the catch block avoid opening a second window when the failure happened after the
        // first one was spawned.
        var windowSpawned = false;
        try
        {
            // Status updates go through the localization manager, whose culture was set in
            // OnStartup.
            splash?.SetStatus(LocalizationManager.Instance["Splash_LoadingComponents"]);

            // Heavy DI / engine init off the UI thread so the splash stays responsive.
            await System.Threading.Tasks.Task.Run(InitializeSubsystems);

            // Warm finder thumbnails before the window appears so the first visible tile
            // already has an icon.
            try
            {
                // Runs back on the UI thread after the await, before the first window is created.
                Foundation.Shell.Ui.Converters.FinderThumbnailConverter.WarmBundled();
            }
            catch (Exception ex)
            {
                Logger.GetCommonLogger().LogWarning("[App] FinderThumbnailConverter.WarmBundled failed (non-fatal): " + ex.Message);
            }

            splash?.SetStatus(LocalizationManager.Instance["Splash_ConnectingEngine"]);

            // Surface engine status on the splash.
            PropertyChangedEventHandler? statusHandler = (s, ev) =>
            {
                if (ev.PropertyName == nameof(EngineSession.Status))
                    splash?.SetStatus(EngineSession.Instance.Status);
            };
            // The handler is removed in the finally block, so the splash is not referenced after
            // init, whether it succeeds or fails.
            EngineSession.Instance.PropertyChanged += statusHandler;

            try
            {
                await EngineSession.Instance.EnsureInitializedAsync();
            }
            finally
            {
                EngineSession.Instance.PropertyChanged -= statusHandler;
            }

            // ~ Engine ready -> open the first window, then dismiss the splash
            // When the user has opted into tray-host mode, install the
            // tray icon and global hotkey BEFORE opening the window so the lifetime stays
            // alive even after the window is closed by the user.
            if (settings?.RunInTrayOnClose == true)
            {
                // Tray mode must be enabled before the first window opens. Otherwise the
                // OnLastWindowClose mode set below would end the process when that window closes.
                EnableTrayHostMode(settings);
            }
            SpawnNewMainWindow();
            windowSpawned = true;
            if (!IsTrayHosted)
            {
                // This is switched only after a main window exists. Switching earlier would shut
                // the app down when the splash closes.
                ShutdownMode = ShutdownMode.OnLastWindowClose;
            }

            WarmupService.StartAsync(_appLifetime.Token);
            // The splash closes after the main window is shown, so there is always at least one
            // window open.
            splash?.Close();

            // First-run product tour, fired AFTER the splash is dismissed so the first
            // window exists as an owner anchor. `BeginInvoke` lets the first window finish
            // its render pass.
            // Background priority runs the tour after the first window has finished rendering.
            Application.Current.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Background,
                new Action(() =>
                {
                    var ownerWindow = FindTopmostWindow();
                    IntroTour.MaybeAutoShow(ownerWindow);
                }));
        }
        catch (Exception ex)
        {
            Logger.GetCommonLogger().LogError($"[App] Startup sequence failed: {ex.Message}\n{ex}");
            // Best-effort recovery: still bring up a window so the user is not stranded.
            try
            {
                if (!windowSpawned)
                    SpawnNewMainWindow();
            }
            catch { }
            // Even after a failure, tray mode keeps explicit shutdown, so the tray icon can still
            // reach the process.
            if (!IsTrayHosted)
            {
                ShutdownMode = ShutdownMode.OnLastWindowClose;
            }
            try { splash?.Close(); } catch { }
        }
    }

    /// <summary>
    /// Background-startup variant used when the process is re-invoked at Windows logon
    /// with <c>--background</c>. Runs the heavy DI / SearchIndex / watcher init off the UI
    /// thread, then enters the tray-resident state without popping a window.
    /// </summary>
    private async Task RunBackgroundStartupAsync(UiSettings? settings)
    {
        try
        {
            await System.Threading.Tasks.Task.Run(InitializeSubsystems);

            // Warm finder thumbnails before we coast into the tray state.
            try
            {
                Foundation.Shell.Ui.Converters.FinderThumbnailConverter.WarmBundled();
            }
            catch { }
            // Without tray mode there is no window and no icon, so only an explicit Shutdown call
            // can end this process.
            if (settings?.RunInTrayOnClose == true)
            {
                EnableTrayHostMode(settings);
            }
            else
            {
                // No tray host; do not exit on Close. Terminate via explicit Quit.
                ShutdownMode = ShutdownMode.OnExplicitShutdown;
            }
            WarmupService.StartAsync(_appLifetime.Token);
        }
        catch (Exception ex)
        {
            Logger.GetCommonLogger().LogError("[App] Background startup failed: " + ex.Message);
        }
    }

    private void OnAppExit(object sender, ExitEventArgs e)
    {
        // ~ release startup-scoped background services before the process exits
        try { _appLifetime.Cancel(); }
        catch { }

        try { SharedWatcher?.Dispose(); }
        catch (Exception ex)
        {
            Logger.GetCommonLogger().LogWarning("[App] SharedWatcher.Dispose failed: " + ex.Message);
        }

        try
        {
            // Blocks synchronously because the Exit event cannot be awaited.
            WarmDirectoryCache.Instance.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }
        catch (Exception ex)
        {
            Logger.GetCommonLogger().LogWarning("[App] WarmDirectoryCache dispose failed (non-fatal): " + ex.Message);
        }

        // dispose the shared EngineSession instead of leaking it for the rest of the
        // process lifetime.
        try
        {
            EngineSession.Instance.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }
        catch (Exception ex)
        {
            Logger.GetCommonLogger().LogWarning("[App] EngineSession dispose failed (non-fatal): " + ex.Message);
        }

        try { _appLifetime.Dispose(); }
        catch { }
    }

    /// <summary>
    /// Switches the process into tray-resident mode: installs the system tray icon and the
    /// global hotkey, and configures lifetime so closing the last open window does not
    /// kill the process.
    /// </summary>
    private void EnableTrayHostMode(UiSettings? settings)
    {
        try
        {
            // Set before the tray is built, so a failure partway through is rolled back in the
            // catch block.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;
            IsTrayHosted = true;

            _tray = new TrayManager(
                SpawnNewMainWindow,
                SpawnCommanderWindow,
                SpawnExplorerWindow,
                SpawnFinderWindow,
                SpawnConsoleWindow,
                OpenSettingsFromTray,
                ShowEngineLogFromTray,
                OpenTourFromTray,
                QuitFromTray);
            _tray.Show();

            _hotkey = new GlobalHotkey(SpawnNewMainWindow);
            // settings is dereferenced here without a check, so callers pass non-null settings.
            // Any exception takes the rollback path.
            if (!_hotkey.TryRegister(settings.HotkeyModifiers, settings.HotkeyKey))
            {
                Logger.GetCommonLogger().LogWarning("[App] Global hotkey registration failed (combo already in use). Tray icon still works for spawning new windows.");
            }

            // The tray and hotkey are released alongside OnAppExit and SingleInstance.Release.
            Exit += (_, _) =>
            {
                try { _hotkey?.Dispose(); } catch { }
                try { _tray?.Dispose(); } catch { }
            };
        }
        catch (Exception ex)
        {
            Logger.GetCommonLogger().LogWarning("[App] Tray host setup failed; falling back to traditional shutdown: " + ex.Message);
            // Roll back so the user does not end up with a process that will not exit on demand.
            ShutdownMode = ShutdownMode.OnLastWindowClose;
            IsTrayHosted = false;
        }
    }

    /// <summary>
    /// Pops a fresh main window of the user's chosen default mode.
    /// </summary>
    public static void SpawnNewMainWindow()
    {
        try
        {
            // Reads the settings file on every spawn, so a changed default mode applies to the
            // next window.
            var mode = SettingsStore.Load().DefaultWindowMode;
            switch (mode)
            {
                case WindowMode.Explorer:
                    SpawnExplorerWindow();
                    break;
                case WindowMode.Finder:
                    SpawnFinderWindow();
                    break;
                case WindowMode.Console:
                    SpawnConsoleWindow();
                    break;
                default:
                    SpawnCommanderWindow();
                    break;
            }
        }
        catch (Exception ex)
        {
            Logger.GetCommonLogger().LogWarning("[App] SpawnNewMainWindow failed: " + ex.Message);
        }
    }

    /// <summary>
    /// Handles redirected secondary launches (normally received from Windows "Send to Left/Right pane").
    /// Stages the supplied paths and spawns a new window.
    /// </summary>
    private static void OnRedirectedLaunch(string[] paths)
    {
        // The pipe listener may run on a worker thread; spawn on the UI thread.
        var dispatcher = Application.Current?.Dispatcher;
        // Without an Application the redirect is dropped.
        if (dispatcher == null) return;
        if (dispatcher.CheckAccess())
        {
            DoSpawnRedirectedWindow();
        }
        else
        {
            dispatcher.InvokeAsync(DoSpawnRedirectedWindow);
        }

        void DoSpawnRedirectedWindow()
        {
            try
            {
                // Stage the parsed args onto the static slots, then spawn a fresh window.
                if (paths != null && paths.Length > 0)
                {
                    // Only the first two paths are used; extra paths are ignored.
                    LeftPathArg = paths.Length >= 1 ? paths[0] : null;
                    RightPathArg = paths.Length >= 2 ? paths[1] : null;
                    // Paths always open a Commander window, whatever the default mode, because
                    // only it has left and right panes.
                    SpawnCommanderWindow();
                }
                else
                {
                    // No paths: treat as a bare wake-up and pop a window of the user's
                    // default mode so the redirect still produces a visible result.
                    SpawnNewMainWindow();
                }
                var top = FindNewestShellWindow();
                if (top != null)
                {
                    if (top.WindowState == WindowState.Minimized)
                        top.WindowState = WindowState.Normal;
                    top.Activate();
                    // Setting Topmost on and then off brings the window to the front without
                    // leaving it pinned there.
                    top.Topmost = true;
                    top.Topmost = false;
                }
            }
            catch (Exception ex)
            {
                Logger.GetCommonLogger().LogWarning("[App] Redirected launch handling failed: " + ex.Message);
            }
        }
    }

    /// <summary>Pops a fresh Commander (dual-pane MainWindow).</summary>
    public static void SpawnCommanderWindow()
    {
        var win = new MainWindow();
        ApplyCascadeOffset(win);
        win.Show();
        win.Activate();
    }

    /// <summary>Pops a fresh Explorer window.</summary>
    public static void SpawnExplorerWindow()
    {
        var win = new ExplorerWindow();
        ApplyCascadeOffset(win);
        win.Show();
        win.Activate();
    }

    /// <summary>Pops a fresh Finder window.</summary>
    public static void SpawnFinderWindow()
    {
        var win = new FinderWindow();
        ApplyCascadeOffset(win);
        win.Show();
        win.Activate();
    }

    /// <summary>Pops a fresh Console window.</summary>
    public static void SpawnConsoleWindow()
    {
        var win = new ConsoleWindow();
        ApplyCascadeOffset(win);
        win.Show();
        win.Activate();
    }

    /// <summary>
    /// Offsets a new main window from the current top-most shell window (+32px down,
    /// +32px right) so repeated launches do not spawn at the exact same coordinates.
    /// </summary>
    private static void ApplyCascadeOffset(Window win)
    {
        // The anchor is searched before win is shown, and win is not loaded yet, so it cannot be
        // its own anchor.
        var anchor = FindTopmostWindow();
        // The first window gets no anchor and keeps its default startup location.
        if (anchor == null) return;
        const double cascade = 32;
        win.Left = anchor.Left + cascade;
        win.Top = anchor.Top + cascade;
        // Manual placement is required, or WPF ignores the Left and Top values.
        win.WindowStartupLocation = WindowStartupLocation.Manual;
    }

    /// <summary>The last loaded open MainWindow in the application's window list, or null.</summary>
    private static Window? FindTopmostMainWindow()
    {
        Window? topmost = null;
        foreach (Window w in Application.Current.Windows)
        {
            if (w is MainWindow _ && w.IsLoaded)
                topmost = w;
        }
        return topmost;
    }

    /// <summary>The last loaded open Commander or Explorer window, or null.</summary>
    private static Window? FindTopmostWindow()
    {
        Window? topmost = null;
        foreach (Window w in Application.Current.Windows)
        {
            // Finder and Console windows are never used as an anchor or owner.
            if ((w is MainWindow _ || w is ExplorerWindow) && w.IsLoaded)
                topmost = w;
        }
        return topmost;
    }

    /// <summary>The most recently created open shell window of any mode, or null.</summary>
    private static Window? FindNewestShellWindow()
    {
        Window? newest = null;
        foreach (Window w in Application.Current.Windows)
        {
            if (w is MainWindow || w is ExplorerWindow || w is FinderWindow || w is ConsoleWindow)
                newest = w;
        }
        return newest;
    }

    private static void OpenSettingsFromTray()
    {
        var settings = SettingsStore.Load();
        var owner = FindTopmostWindow();
        var window = new SettingsWindow(settings);
        if (owner != null) window.Owner = owner;
        window.ShowDialog();
    }

    /// <summary>Shows the singleton engine log window.</summary>
    private static void ShowEngineLogFromTray()
    {
        EngineLogWindow.ShowSingleton(FindTopmostWindow());
    }

    private static void OpenTourFromTray()
    {
        IntroTour.Show(FindTopmostWindow());
    }

    private void QuitFromTray()
    {
        try
        {
            // Close every window first. Iterate over a snapshot since closing modifies
            // the live collection.
            var snapshot = new Window[Application.Current.Windows.Count];
            Application.Current.Windows.CopyTo(snapshot, 0);
            foreach (var w in snapshot)
            {
                try { w.Close(); } catch { }
            }
        }
        finally
        {
            // Shutdown runs in finally, so the process ends even if collecting the snapshot
            // throws.
            Shutdown();
        }
    }

    private static bool TryParseArgs(string[] args, out bool helpRequested)
    {
        helpRequested = false;
        if (args == null || args.Length == 0) return true;

        for (int i = 0; i < args.Length; i++)
        {
            string raw = args[i];
            // Null and empty arguments are skipped.
            if (string.IsNullOrEmpty(raw)) continue;

            if (raw == "--help" || raw == "-h" || raw == "/?")
            {
                helpRequested = true;
                // Help stops parsing immediately; later arguments are ignored.
                return true;
            }
            // When the flag is the last argument, it matches none of the branches below and is
            // ignored.
            if ((raw == "--left" || raw == "-l") && i + 1 < args.Length)
            {
                LeftPathArg = args[++i];
            }
            else if ((raw == "--right" || raw == "-r") && i + 1 < args.Length)
            {
                RightPathArg = args[++i];
            }
            else if (raw == "--background" || raw == "-b")
            {
                // Re-launched by the autostart Run-key entry: a silent pop-to-tray; do not
                // open a window.
                BackgroundLaunch = true;
            }
            else if (!raw.StartsWith("--", StringComparison.Ordinal)
                     && !raw.StartsWith("-", StringComparison.Ordinal))
            {
                // Bare positional path: first becomes Left, second becomes Right.
                if (LeftPathArg == null) LeftPathArg = raw;
                else if (RightPathArg == null) RightPathArg = raw;
            }
        }
        return true;
    }

    private static void ShowUsage()
    {
        MessageBox.Show(
            LocalizationManager.Instance["Msg_CommandLineHelp_Body"],
            LocalizationManager.Instance["App_Name"],
            MessageBoxButton.OK,
            MessageBoxImage.Information);
    }
}
