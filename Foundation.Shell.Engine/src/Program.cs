using Foundation.DocStore.Diagnostics;
using Foundation.Logging;
using Foundation.RemoteDrive;
using Foundation.S3.Drive;
using Foundation.Shell.Contracts.V1.Common;
using Foundation.Shell.Contracts.V1.Wire;
using Foundation.Shell.Transport;
using Microsoft.Extensions.Logging;

namespace Foundation.Shell.Engine;

/// <summary>
/// Entry point for Foundation.Shell.Engine. Brings up the IPC listener
/// and registers every service group's wire handlers.
/// </summary>
internal class Program
{
    private static async Task Main(string[] args)
    {
        // Mutex held for the lifetime of this process. Prevents TWO
        // ENGINES (file locking over the same mount dirs, port
        // contention, split-brain volume state). Windows mutex names
        // are per-session; "Local\" prefix scopes ours to the
        // current user's logon session.
        using var singleInstance = new System.Threading.Mutex(
            initiallyOwned: false,
            name: "Local\\Foundation.Shell.Engine.v1.singleton",
            out var createdNew);

        bool hasInstanceLock;
        try
        {
            // A zero timeout makes this a non-blocking probe, so a second engine exits at once
            // instead of queuing behind the first.
            hasInstanceLock = singleInstance.WaitOne(TimeSpan.Zero);
        }
        catch (System.Threading.AbandonedMutexException)
        {
            // A previous instance died without releasing; we now own it.
            hasInstanceLock = true;
        }

        // Exit before the discovery token is written, so a second launch never overwrites the
        // running engine's token file.
        if (!hasInstanceLock)
        {
            Console.WriteLine("Foundation.Shell.Engine v0.1.0");
            Console.WriteLine("Another engine is already running on this user session.");
            Console.WriteLine("Exiting; the existing engine continues to serve clients.");
            return;
        }

        // Set up discovery BEFORE starting the transport - the CLI needs
        // the token file in place by the time it tries to connect.
        var token = EngineDiscovery.GenerateAndStoreToken();
        // Printed only after the instance lock is held; the losing instance prints its own banner
        // and exits above.
        Console.WriteLine("Foundation.Shell.Engine v0.1.0");
        Console.WriteLine("  pipe:  " + EngineDiscovery.DefaultPipeName);
        Console.WriteLine("  token: " + EngineDiscovery.TokenFilePath);

        // Logger config: a single instance shared with all libraries via
        // SetCommonLogger() and registered as the provider behind the
        // engine's logger factory.
        var logDir = Environment.GetEnvironmentVariable("FOUNDATION_SHELL_LOG_DIR")
            ?? Path.Combine(AppContext.BaseDirectory, "Log");
        // One logger instance serves both the shared library logger and the provider behind the
        // factory, so engine and library output land in the same files.
        var engineLogger = new Foundation.Logger
        {
            FileName = "shell-engine",
            Directory = logDir,
            Level = Foundation.Logger.LogLevels.Debug,
            ConsoleWriteLevel = Foundation.Logger.LogLevels.Debug,
        };
        Foundation.Logger.SetCommonLogger(engineLogger);
        using var loggerFactory = LoggerFactory.Create(builder =>
        {
            // The factory passes everything through from Trace; the effective filter is the
            // logger's own Level.
            builder.SetMinimumLevel(Microsoft.Extensions.Logging.LogLevel.Trace);
            builder.AddProvider(engineLogger);
        });
        var mainLog = loggerFactory.CreateLogger<Program>();
        mainLog.LogInformation("Engine starting (logs at {LogDir})", logDir);

        using var cts = new CancellationTokenSource();
        Console.CancelKeyPress += (_, e) =>
        {
            // Cancelling the event keeps the process alive so the finally block can delete the
            // token file; shutdown runs through the token instead.
            e.Cancel = true;
            cts.Cancel();
        };

        // Long-lived volume registry. The CLI subscribes to
        // volumes.subscribe; the service broadcasts snapshot + change
        // events. Create BEFORE the transport accepts connections
        // so we don't drop changes that fire right at startup.
        await using var volumes = new VolumeService(null, loggerFactory.CreateLogger<VolumeService>());
        // Started before the transport, so volume changes at startup reach the first subscriber's
        // snapshot.
        volumes.Start(cts.Token);

        // Credential vault. Default is the OS secret store - Credential
        // Manager on Windows - so persisted credentials live per-user in the
        // OS, never plaintext. Mount data dir is the engine token dir.
        var setupDataDir = Path.GetDirectoryName(EngineDiscovery.TokenFilePath)!;
        // On Windows this is the OS secret store; on other platforms secrets are held in memory
        // and lost at exit.
        var credentialVault = CredentialVaults.Default();
        mainLog.LogInformation("Credential vault: {VaultType}", credentialVault.GetType().Name);

        mainLog.LogInformation("Kernel driver: {DriveBackend} (compiled in)", "Dokan");

        // Mount registry. Mount instances are created through the factory.
        var mountFactory = new DefaultMountInstanceFactory(loggerFactory);
        await using var mounts = new MountManagerService(
            setupDataDir, loggerFactory.CreateLogger<MountManagerService>(),
            credentialVault, mountFactory);

        // Three more service groups share the engine process and the wire
        // transport.
        using var directories = new DirectoryService(
            loggerFactory.CreateLogger<DirectoryService>(), mounts);
        await using var files = new FileService(loggerFactory.CreateLogger<FileService>());
        var operations = new OperationsService(loggerFactory.CreateLogger<OperationsService>());

        // Wait for the Dokan driver service to be running before the
        // saved mounts are restored.
        await DokanDriverReadiness.WaitForServiceRunningAsync(
            timeout: TimeSpan.FromSeconds(10),
            log: loggerFactory.CreateLogger("DokanDriverReadiness"),
            ct: cts.Token).ConfigureAwait(false);

        // Restores saved mounts only after the driver wait, and before the pipe accepts requests
        // that could see a half-loaded registry.
        await mounts.InitializeAsync();

        // Transport
        await using var server = new NamedPipeServerTransport(
            EngineDiscovery.DefaultPipeName,
            authValidator: t => t == token,
            engineVersion: "0.1.0",
            logger: loggerFactory.CreateLogger<NamedPipeServerTransport>());

        server.RegisterRequestHandler("wire.ping", EngineHandlers.Ping());
        server.RegisterRequestHandler("volumes.list", EngineHandlers.ListVolumes(volumes));
        server.RegisterRequestHandler("volumes.get", EngineHandlers.GetVolume(volumes));
        server.RegisterSubscriptionHandler("volumes.subscribe", EngineHandlers.SubscribeVolumes(volumes));

        // Directories group (async handlers).
        server.RegisterSubscriptionHandler("directories.open", EngineHandlers.OpenDirectory(directories));
        server.RegisterRequestHandler("directories.create", EngineHandlers.CreateDirectory(directories));

        // Files group.
        server.RegisterRequestHandler("files.open", EngineHandlers.OpenFile(files));
        server.RegisterRequestHandler("files.read", EngineHandlers.ReadFile(files));
        server.RegisterRequestHandler("files.close", EngineHandlers.CloseFile(files));

        // Operations group.
        server.RegisterSubscriptionHandler("operations.startDelete", EngineHandlers.StartDelete(operations));
        server.RegisterSubscriptionHandler("operations.startCopy", EngineHandlers.StartCopy(operations));
        server.RegisterSubscriptionHandler("operations.startMove", EngineHandlers.StartMove(operations));
        server.RegisterSubscriptionHandler("operations.startRename", EngineHandlers.StartRename(operations));

        // Mounts group.
        server.RegisterRequestHandler("mounts.list", EngineHandlers.ListMounts(mounts));
        server.RegisterRequestHandler("mounts.get", EngineHandlers.GetMount(mounts));
        server.RegisterRequestHandler("mounts.add", EngineHandlers.AddMount(mounts));
        server.RegisterRequestHandler("mounts.remove", EngineHandlers.RemoveMount(mounts));
        server.RegisterRequestHandler("mounts.rename", EngineHandlers.RenameMount(mounts));
        server.RegisterRequestHandler("mounts.update", EngineHandlers.UpdateMount(mounts));
        server.RegisterRequestHandler("mounts.getAudit", EngineHandlers.GetMountAudit(mounts));
        server.RegisterRequestHandler("mounts.getQueue", EngineHandlers.GetMountQueue(mounts));
        server.RegisterSubscriptionHandler("mounts.subscribe", EngineHandlers.SubscribeMounts(mounts));

        // Handlers are all registered first, so no early request meets an unknown method.
        await server.StartAsync(cts.Token);
        mainLog.LogInformation("Engine ready on pipe {PipeName}", EngineDiscovery.DefaultPipeName);
        Console.WriteLine("Engine ready. Press Ctrl-C to stop.");

        try
        {
            // Parks Main until Ctrl-C; disposal of the services then runs in reverse declaration
            // order, server first.
            await Task.Delay(Timeout.Infinite, cts.Token);
        }
        catch (OperationCanceledException)
        {
            // expected
        }
        finally
        {
            mainLog.LogInformation("Engine shutting down");
            Console.WriteLine("Shutting down...");
            // Removing the token makes clients stop trying a pipe that is going away.
            EngineDiscovery.DeleteStoredToken();
            Console.WriteLine("Goodbye.");
        }
    }
}
