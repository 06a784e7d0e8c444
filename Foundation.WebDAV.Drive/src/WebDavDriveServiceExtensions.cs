/*
 * Validates the options, fills in a default cache folder, and registers the drive's services as
 * singletons that are built lazily from the one options instance. The chunk cache and lock manager
 * implementations are picked from the options' kind values. The write-back queue is registered
 * once and also exposed as a hosted service, so code that enqueues and the background worker share
 * one instance.
 */
using Foundation.WebDAV.Client;
using Foundation.WebDAV.Client.Auth;
using Foundation.RemoteDrive.Cache;
using Foundation.RemoteDrive.Locking;
using Foundation.WebDAV.Drive.Cache;
using Foundation.WebDAV.Drive.WriteBack;
using Foundation.Networking.Bouncer;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Foundation.WebDAV.Drive;

public static class WebDavDriveServiceExtensions
{
    /// <summary>
    /// Register all WebDAV-drive services: <see cref="WebDavClient"/>,
    /// <see cref="IMetadataCache"/>, <see cref="IChunkCache"/>,
    /// <see cref="ILockManager"/>, <see cref="WebDavWriteBackQueue"/>,
    /// <see cref="WebDavDokanOperations"/>, and the hosted drive service.
    /// </summary>
    public static IServiceCollection AddWebDavDrive(
        this IServiceCollection services,
        WebDavDriveOptions options)
    {
        // Validation runs before any registration, so a bad configuration throws here and leaves
        // the collection untouched.
        options.Validate();

        // A null or empty CacheRoot becomes LocalAppData\Foundation.WebDAVDrive\<MountId>, one
        // folder per mount. The folder is created even when the Memory chunk cache is chosen.
        if (string.IsNullOrEmpty(options.CacheRoot))
        {
            string appData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            options.CacheRoot = Path.Combine(appData, "Foundation.WebDAVDrive", options.MountId);
        }
        Directory.CreateDirectory(options.CacheRoot);

        // This is the same instance the factory lambdas below capture, including any CacheRoot
        // filled in above.
        services.AddSingleton(options);

        services.AddSingleton<WebDavClient>(sp =>
        {
            HttpMessageHandler? auth = null;
            // Basic auth is used only when Username is non-empty, and a null password is sent as
            // an empty string. Otherwise InnerHandler stays null.
            if (!string.IsNullOrEmpty(options.Username))
            {
                auth = new BasicAuthHandler(options.Username!, options.Password ?? string.Empty)
                {
                    InnerHandler = new SocketsHttpHandler(),
                };
            }
            return new WebDavClient(new WebDavClientOptions
            {
                BaseAddress = options.BaseUrl,
                InnerHandler = auth,
                Timeout = options.HttpTimeout,
                UserAgent = options.UserAgent,
            });
        });

        services.AddSingleton<IMetadataCache>(sp =>
            new InMemoryMetadataCache(options.NegativeCacheTtl));

        services.AddSingleton<IChunkCache>(sp =>
        {
            if (options.ChunkCache == ChunkCacheKind.Disk)
            {
                WebDavDiskChunkCache disk = new(
                    sp.GetRequiredService<WebDavDriveOptions>(),
                    sp.GetRequiredService<WebDavClient>(),
                    sp.GetService<Microsoft.Extensions.Logging.ILogger<WebDavDiskChunkCache>>());
                // Disk cache initialization blocks the thread that first resolves IChunkCache.
                disk.InitializeAsync().GetAwaiter().GetResult();
                return disk;
            }
            return new WebDavInMemoryChunkCache(
                sp.GetRequiredService<WebDavDriveOptions>(),
                sp.GetRequiredService<WebDavClient>(),
                sp.GetService<Microsoft.Extensions.Logging.ILogger<WebDavInMemoryChunkCache>>());
        });

        services.AddSingleton<WebDavSeeder>();

        services.AddSingleton<ILockManager>(sp =>
        {
            if (options.LockManager == LockManagerKind.Bouncer)
            {
                // GetRequiredService throws if no IBouncerClient has been registered.
                return new BouncerLockManager(sp.GetRequiredService<IBouncerClient>());
            }
            InMemoryLockManager lm = new();
            lm.InitializeAsync().GetAwaiter().GetResult();
            return lm;
        });

        services.AddSingleton<WebDavWriteBackQueue>();
        // Resolving the singleton here, rather than adding the type again, keeps EnqueueAsync and
        // ExecuteAsync on the same channel.
        services.AddHostedService(sp => sp.GetRequiredService<WebDavWriteBackQueue>());

        services.AddSingleton<WebDavDokanOperations>();
        services.AddHostedService<WebDavDokanHost>();

        return services;
    }
}
