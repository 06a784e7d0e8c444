using System.Collections.ObjectModel;
using Foundation.Shell.Contracts.V1.Mounts;
using Foundation.Shell.Transport;

namespace Foundation.Shell.Ui;

/// <summary>
/// A window's view of the shared engine connection (<see cref="EngineSession"/>): volumes,
/// transport, Foundation mounts and their upload queues. Each window owns one; disposing it
/// detaches the window, while the session itself lives until the app exits.
/// </summary>
public sealed class MainViewModel : IAsyncDisposable
{
    private readonly EngineSession _session = EngineSession.Instance;
    private Action? _forwardMountPathsChanged;

    public ObservableCollection<VolumeRow> Volumes => _session.Volumes;

    /// <summary>Null until the engine is connected (or when connecting failed).</summary>
    public IClientTransport? Transport => _session.Transport;

    /// <summary>Raised on the UI thread when the set of Foundation mount paths changes.</summary>
    public event Action? FoundationMountPathsChanged;

    /// <summary>
    /// Connects to (or starts) the engine. Never throws: on failure <see cref="Transport"/> stays
    /// null and the window shows nothing to browse.
    /// </summary>
    public async Task InitializeAsync()
    {
        if (_forwardMountPathsChanged is null)
        {
            _forwardMountPathsChanged = () => FoundationMountPathsChanged?.Invoke();
            _session.FoundationMountPathsChanged += _forwardMountPathsChanged;
        }
        try
        {
            await _session.EnsureInitializedAsync();
        }
        catch (Exception ex)
        {
            Logger.GetCommonLogger()?.LogError("[MainViewModel] engine connection failed: " + ex.Message);
        }
    }

    public bool IsFoundationMountPath(string path) => _session.IsFoundationMountPath(path);

    public IReadOnlyCollection<string> ActiveQueueMountIds => _session.ActiveQueueMountIds;

    public Task<MountQueueEntry[]> GetMountQueueAsync(string mountId) => _session.GetMountQueueAsync(mountId);

    public ValueTask DisposeAsync()
    {
        if (_forwardMountPathsChanged is not null)
        {
            _session.FoundationMountPathsChanged -= _forwardMountPathsChanged;
            _forwardMountPathsChanged = null;
        }
        return ValueTask.CompletedTask;
    }
}
