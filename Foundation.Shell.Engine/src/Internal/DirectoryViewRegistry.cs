using Microsoft.Extensions.Logging;

namespace Foundation.Shell.Engine.Internal;

/// <summary>
/// One <see cref="DirectoryView"/> per directory path, shared by every subscriber of that path.
/// Views with subscribers are live; a view whose last subscriber released it stays idle (its
/// watcher keeps the snapshot current) so the next open of the path is a cache hit. At most
/// <c>capacity</c> idle views are kept; the least recently released one is disposed first.
/// </summary>
internal sealed class DirectoryViewRegistry : IDisposable
{
    private readonly MountManagerService? _mounts;
    private readonly ILogger _log;
    private readonly int _capacity;
    private readonly object _lock = new();
    private readonly Dictionary<string, DirectoryView> _live = new(StringComparer.OrdinalIgnoreCase);
    // Idle views, least recently released first.
    private readonly LinkedList<DirectoryView> _idle = new();
    private bool _disposed;

    public DirectoryViewRegistry(MountManagerService? mounts, ILogger log, int capacity)
    {
        _mounts = mounts;
        _log = log;
        _capacity = capacity;
    }

    public int LiveCount { get { lock (_lock) return _live.Count; } }

    public int IdleCount { get { lock (_lock) return _idle.Count; } }

    /// <summary>
    /// Attaches <paramref name="subscriber"/> to the view of <paramref name="path"/>, creating the
    /// view when none is cached. <c>isFresh</c> is true only for the caller that created it.
    /// </summary>
    public (DirectoryView View, bool IsFresh) AcquireAndAttach(string path, DirectoryViewSubscriber subscriber)
    {
        var key = DirectoryView.CanonicalKey(path);
        lock (_lock)
        {
            ObjectDisposedException.ThrowIf(_disposed, this);
            if (!_live.TryGetValue(key, out var view))
            {
                view = FindIdle(key);
                if (view is not null)
                {
                    _idle.Remove(view);
                    _live[key] = view;
                }
            }
            if (view is not null && view.Attach(subscriber))
                return (view, false);

            view = new DirectoryView(path, _mounts, Invalidate, _log);
            view.Attach(subscriber);
            _live[key] = view;
            return (view, true);
        }
    }

    /// <summary>Moves a view without subscribers to the idle set, evicting beyond capacity.</summary>
    public void Release(DirectoryView view)
    {
        var key = DirectoryView.CanonicalKey(view.Path);
        lock (_lock)
        {
            if (_disposed || view.SubscriberCount > 0) return;
            if (!_live.TryGetValue(key, out var current) || !ReferenceEquals(current, view)) return;
            _live.Remove(key);
            _idle.AddLast(view);
            while (_idle.Count > _capacity)
            {
                var oldest = _idle.First!.Value;
                _idle.RemoveFirst();
                oldest.Dispose();
            }
        }
    }

    /// <summary>Drops a view from the registry (failed enumeration or watcher error) and disposes it.</summary>
    public void Invalidate(DirectoryView view)
    {
        var key = DirectoryView.CanonicalKey(view.Path);
        lock (_lock)
        {
            if (_live.TryGetValue(key, out var current) && ReferenceEquals(current, view))
                _live.Remove(key);
            _idle.Remove(view);
        }
        _log.LogDebug("Directory view invalidated: {Path}", view.Path);
        view.Dispose();
    }

    private DirectoryView? FindIdle(string key)
    {
        foreach (var v in _idle)
            if (string.Equals(DirectoryView.CanonicalKey(v.Path), key, StringComparison.OrdinalIgnoreCase))
                return v;
        return null;
    }

    public void Dispose()
    {
        List<DirectoryView> views;
        lock (_lock)
        {
            if (_disposed) return;
            _disposed = true;
            views = new List<DirectoryView>(_live.Values);
            views.AddRange(_idle);
            _live.Clear();
            _idle.Clear();
        }
        foreach (var v in views) v.Dispose();
    }
}
