/*
 * Keeps at most the 50 most recent mount audit entries, guarded by one lock; Append adds at the
 * tail and evicts from the head, and Snapshot copies them out oldest first.
 */
using Foundation.Shell.Contracts.V1.Mounts;

namespace Foundation.Shell.Engine;

internal sealed class MountAuditLog
{
    private const int Capacity = 50;
    private readonly object _gate = new();
    private readonly LinkedList<MountAuditEntry> _entries = new();

    public void Append(MountAuditEntry entry)
    {
        lock (_gate)
        {
            _entries.AddLast(entry);
            // With 50 already held, the 51st append drops the first entry.
            while (_entries.Count > Capacity)
            {
                _entries.RemoveFirst();
            }
        }
    }

    public MountAuditEntry[] Snapshot()
    {
        lock (_gate)
        {
            var array = new MountAuditEntry[_entries.Count];
            _entries.CopyTo(array, 0);
            return array;
        }
    }
}
