using System;

namespace FenraNix.IO
{
    /// <summary>
    /// Base for node events; the node is never null.
    /// </summary>
    public class VirtualFileExplorerNodeEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the node that is the source of the event.
        /// </summary>
        public VirtualFileExplorerNode Node { get; }

        public VirtualFileExplorerNodeEventArgs(VirtualFileExplorerNode node)
        {
            Node = node ?? throw new ArgumentNullException(nameof(node));
        }
    }
}
