/*
 * Event data for NodeChanged that pairs the node concerned with the kind of change: its
 * properties, its child list, or the explorer's root.
 */
namespace FenraNix.IO
{
    public class VirtualFileExplorerNodeChangedEventArgs : VirtualFileExplorerNodeEventArgs
    {
        /// <summary>
        /// Gets the node structure changed type.
        /// </summary>
        public VirtualFileExplorerNodeChange ChangeType { get; }

        internal VirtualFileExplorerNodeChangedEventArgs(VirtualFileExplorerNodeChange changeType, VirtualFileExplorerNode node) : base(node)
        {
            ChangeType = changeType;
        }
    }
}
