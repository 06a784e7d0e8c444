using System;
using System.IO;
using Foundation.RemoteDrive.Cache;
using Foundation.RemoteDrive.Locking;
using Foundation.Networking.Bouncer;
using Foundation.S3.Drive.Cache;
#if WINDOWS
using Foundation.S3.Drive.CloudFiles;
#endif
using Foundation.S3.Drive.SoftDelete;
using Foundation.S3.Drive.WriteBack;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Foundation.S3.Drive
{
    public static class S3DriveServiceExtensions
    {
        /// <summary>
        /// Registers every service the configured backend needs, plus the backend's host.
        /// <see cref="S3DriveOptions.Backend"/> picks the host: <see cref="S3DriveBackendKind.Dokan"/>
        /// wires <see cref="S3DokanHost"/> + <see cref="S3DokanOperations"/>;
        /// <see cref="S3DriveBackendKind.CloudFiles"/> wires
        /// <see cref="S3CloudFilesHost"/> + <see cref="S3CloudFilesProvider"/>.
        /// </summary>
        /// <remarks>
        /// Shared infrastructure (registered for every backend): options, S3 client,
        /// IMetadataCache, IChunkCache, BucketSeeder, ILockManager, WriteBackQueue (hosted),
        /// MultipartOrphanSweeper (hosted), SoftDeleteService and BucketCrawler (hosted).
        /// In-memory implementations when <see cref="S3DriveOptions.MetadataCache"/> or
        /// <see cref="S3DriveOptions.ChunkCache"/> are InMemory.
        /// </remarks>
        public static IServiceCollection AddS3Drive(this IServiceCollection services, S3DriveOptions options)
        {
            // Must run before anything else. It throws on bad settings, and it can force ReadOnly,
            // which decides the IMetadataCache choice further down.
            options.Validate();

            // Only null or empty triggers the default. A whitespace-only CacheRoot is passed
            // through as given.
            if (string.IsNullOrEmpty(options.CacheRoot))
            {
                var env = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
                // The path is per-mount, e.g. LocalApplicationData\Foundation.S3Drive\<MountId>.
                // MountId is known to be non-blank because Validate checked it.
                options.CacheRoot = Path.Combine(env, "Foundation.S3Drive", options.MountId);
            }
            // Creates the directory eagerly so that the cache factories and the writeback
            // directory under it have a parent that exists.
            Directory.CreateDirectory(options.CacheRoot);
            // The same mutated instance is registered. Later CacheRoot and MaxRetries changes are
            // visible to every consumer.
            services.AddSingleton(options);

            // S3Drive owns its own retries, so Foundation.S3's own pipeline runs single-shot.
            options.S3.MaxRetries = 0;
            // The factory runs lazily on first resolve and reads options.S3, including
            // MaxRetries=0, which was set just before.
            services.AddSingleton(_ => new S3Client(options.S3));

            // Singleton factory that runs on first resolve. The Disk path blocks the resolving
            // thread synchronously until OpenAsync finishes.
            services.AddSingleton<IMetadataCache>(sp =>
            {
                if (options.MetadataCache == MetadataCacheKind.Disk)
                {
                    return DocStoreMetadataCache.OpenAsync(
                        options.CacheRoot, options.NegativeCacheTtl).GetAwaiter().GetResult();
                }
                // Read-write in-memory metadata is wrapped around a file-backed dirty queue.
                // Construction replays and compacts CacheRoot\writeback\dirty.jsonl.
                var inner = new InMemoryMetadataCache(options.NegativeCacheTtl);
                // Read-only → pure in-memory, no dirty queue.
                if (options.ReadOnly) return inner;
                // The dirty-write queue is file-backed and survives restart; the cache dir is
                // per-mount so the queue is too.
                var queue = new FileDirtyWriteQueue(Path.Combine(options.CacheRoot, "writeback"),
                    sp.GetService<ILogger<FileDirtyWriteQueue>>());
                return new PersistentDirtyQueueMetadataCache(inner, queue);
            });
            services.AddSingleton<IChunkCache>(sp =>
            {
                if (options.ChunkCache == ChunkCacheKind.Disk)
                {
                    var disk = new DiskChunkCache(sp.GetRequiredService<S3DriveOptions>(),
                        sp.GetRequiredService<S3Client>(), sp.GetService<ILogger<DiskChunkCache>>());
                    // Blocks synchronously so that the cache is initialized before any consumer
                    // receives it.
                    disk.InitializeAsync().GetAwaiter().GetResult();
                    return disk;
                }
                return new InMemoryChunkCache(sp.GetRequiredService<S3DriveOptions>(),
                    sp.GetRequiredService<S3Client>(), sp.GetService<ILogger<InMemoryChunkCache>>());
            });
            services.AddSingleton<BucketSeeder>();
            services.AddSingleton<ILockManager>(sp =>
            {
                if (options.LockManager == LockManagerKind.Bouncer)
                {
                    // Needs IBouncerClient, which is not registered here. Resolving this without
                    // one throws.
                    return new BouncerLockManager(sp.GetRequiredService<IBouncerClient>());
                }
                var inMemoryLockManager = new InMemoryLockManager();
                // Initialized synchronously before the instance is handed out, matching the disk
                // chunk cache.
                inMemoryLockManager.InitializeAsync().GetAwaiter().GetResult();
                return inMemoryLockManager;
            });
            services.AddSingleton<WriteBackQueue>();
            // Same instance registered as IHostedService so the generic host runs its background
            // worker and drains it on shutdown.
            services.AddHostedService(sp => sp.GetRequiredService<WriteBackQueue>());
            services.AddHostedService<MultipartOrphanSweeper>();
            services.AddSingleton<SoftDeleteService>();
            services.AddSingleton<BucketCrawler>();
            // Same single-instance pattern as WriteBackQueue: the crawler that is injected is the
            // one the host runs.
            services.AddHostedService(sp => sp.GetRequiredService<BucketCrawler>());

            switch (options.Backend)
            {
                case S3DriveBackendKind.Dokan:
                    services.AddSingleton<S3DokanOperations>();
                    services.AddHostedService<S3DokanHost>();
                    break;
                // The Cloud Files backend is built for the Windows target only; elsewhere CloudFiles
                // takes the default branch below.
#if WINDOWS
                case S3DriveBackendKind.CloudFiles:
                    services.AddSingleton<S3CloudFilesProvider>();
                    services.AddHostedService<S3CloudFilesHost>();
                    break;
#endif
                default:
                    // Cannot normally be reached, because Validate sends every non-CloudFiles
                    // value down the Dokan branch. It still guards enum values outside the
                    // declared ones.
                    throw new InvalidOperationException(
                        $"S3DriveOptions.Backend = {options.Backend} is not available in this build. "
                        + "Standard builds support Dokan and CloudFiles; rebuild with -p:DriveBackend=WinFsp to use WinFsp.");
            }

            return services;
        }
    }
}
