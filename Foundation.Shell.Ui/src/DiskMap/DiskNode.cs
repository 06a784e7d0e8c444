using System.Collections.Generic;

namespace Foundation.Shell.Ui.DiskMap
{
    /// <summary>One file or folder in a disk-usage scan tree; folder sizes are the sum of their children.</summary>
    public sealed class DiskNode
    {
        public string Path { get; init; }
        public string Name { get; init; }
        public bool IsDirectory { get; init; }
        /// <summary>
        /// Settable so a folder's total can be accumulated after its children are scanned.
        /// </summary>
        public long SizeBytes { get; set; }
        public List<DiskNode> Children { get; } = new();
    }
}
