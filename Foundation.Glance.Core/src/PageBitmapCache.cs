/*
 * Caches rendered pages in a list ordered by recent use: a lookup scans from the front and moves a
 * hit to the front, and an add pushes to the front and trims the back past capacity. One lock
 * guards every access.
 */
using System.Windows.Media.Imaging;

namespace Foundation.Glance.Core;

/// <summary>Small least-recently-used cache of rendered pages keyed by page index and DPI.</summary>
public sealed class PageBitmapCache
{
    private readonly int _capacity;
    private readonly LinkedList<((int Page, int Dpi) Key, BitmapSource Bitmap)> _entries = new();
    private readonly object _gate = new();

    public PageBitmapCache(int capacity)
    {
        // A capacity of zero or less becomes 1.
        _capacity = Math.Max(1, capacity);
    }

    public bool TryGet(int pageIndex, int dpi, out BitmapSource? bitmap)
    {
        lock (_gate)
        {
            for (var node = _entries.First; node != null; node = node.Next)
            {
                if (node.Value.Key == (pageIndex, dpi))
                {
                    _entries.Remove(node);
                    _entries.AddFirst(node);
                    bitmap = node.Value.Bitmap;
                    return true;
                }
            }
        }
        bitmap = null;
        return false;
    }

    public void Add(int pageIndex, int dpi, BitmapSource bitmap)
    {
        lock (_gate)
        {
            // Keys are not checked, so a repeated key leaves two entries and lookups find the
            // newer one.
            _entries.AddFirst(((pageIndex, dpi), bitmap));
            while (_entries.Count > _capacity)
                _entries.RemoveLast();
        }
    }

    public void Clear()
    {
        lock (_gate) _entries.Clear();
    }
}
