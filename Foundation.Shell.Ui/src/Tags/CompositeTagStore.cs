using System.Collections.Concurrent;
using System.IO;

namespace Foundation.Shell.Ui.Tags;

/// <summary>
/// Per-volume tag-backend selector. Caches whether each volume supports ADS the first
/// time a path on it is touched, then routes all subsequent calls to that volume to
/// the chosen backend. ADS-capable volumes (NTFS / ReFS) go to <see cref="AdsTagStore"/>;
/// everything else (FAT32, exFAT, network shares) falls through to
/// <see cref="SidecarTagStore"/>.
///
/// <para><b>Why per-volume</b>: the cache key is the volume root, not the dir. The probe
/// cost is one <see cref="DriveInfo"/> call — cheap, but we still cache it because
/// <see cref="Write"/> / <see cref="Read"/> execute per file.</para>
/// </summary>
public sealed class CompositeTagStore : ITagStore
{
    private readonly AdsTagStore _ads;
    private readonly SidecarTagStore _sidecar;

    public CompositeTagStore() : this(new AdsTagStore(), new SidecarTagStore()) { }

    public CompositeTagStore(AdsTagStore ads, SidecarTagStore sidecar)
    {
        // Both backends are required because PickStore may return either for any path.
        _ads = ads ?? throw new ArgumentNullException(nameof(ads));
        _sidecar = sidecar ?? throw new ArgumentNullException(nameof(sidecar));
    }

    /// <summary>
    /// Volume root -> backend choice cache. Probe once per volume per process lifetime.
    /// </summary>
    private readonly ConcurrentDictionary<string, bool> _supportsAds =
        new(StringComparer.OrdinalIgnoreCase);

    /// <inheritdoc />
    public IList<string> Read(string path) => PickStore(path).Read(path);

    /// <inheritdoc />
    public void Write(string path, IEnumerable<string> tags) => PickStore(path).Write(path, tags);

    /// <summary>
    /// Resolve the sidecar store that would back tags written under <paramref name="dir"/>.
    /// Returns null when ADS is the right pick.
    /// </summary>
    public SidecarTagStore? TryGetSidecarFor(string dir)
    {
        if (string.IsNullOrEmpty(dir)) return null;
        // Uses the same volume check as Read and Write, so a caller gets the sidecar exactly when
        // writes would go to it.
        return SupportsAds(dir) ? null : _sidecar;
    }

    private ITagStore PickStore(string path) => SupportsAds(path) ? _ads : _sidecar;

    private bool SupportsAds(string path)
    {
        string? root;
        try { root = Path.GetPathRoot(path); } catch { return false; }
        // A relative path has no root and always routes to the sidecar store, uncached.
        if (string.IsNullOrEmpty(root)) return false;
        // The first path seen on a volume decides its backend for the process lifetime; a volume
        // reformatted or remounted under the same root keeps the old choice.
        return _supportsAds.GetOrAdd(root, r => AdsTagStore.VolumeSupportsAds(path));
    }
}
