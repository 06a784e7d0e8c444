using System;

namespace FenraNix.IO
{
    /// <summary>
    /// Provides data for file and directory resolving event.
    /// </summary>
    public class VirtualFileExplorerResolveEventArgs : FileSystemLinkEventArgs
    {
        private string _virtualName;
        private bool _showExtension = true;

        /// <summary>
        /// Gets <see cref="VirtualFileExplorerNode"/> that requests for resolving.
        /// </summary>
        public VirtualFileExplorerNode Parent { get; }
        /// <summary>
        /// Gets the file or directory <see cref="FileSystemStructureLink"/>.
        /// </summary>
        public new FileSystemStructureLink Link => (FileSystemStructureLink)base.Link;
        /// <summary>
        /// Gets or sets a value indicating whether the newly created node should be added.
        /// </summary>
        public bool Include { get; set; }
        /// <summary>
        /// Gets or sets the node virtual name.
        /// </summary>
        public string VirtualName
        {
            // Falls back to the link name when no virtual name was set; the setter blocks the
            // null-with-no-link case.
            get => _virtualName ?? Link.Name;
            set
            {
                // Null is allowed only when a link exists to supply the name; an empty or
                // whitespace name is always rejected.
                if ((value == null && Link == null) || (value != null && string.IsNullOrWhiteSpace(value)))
                    throw new ArgumentException();

                _virtualName = value;
            }
        }
        /// <summary>
        /// Gets or sets a value that determines whether data associated with a node can be modified.
        /// </summary>
        public bool NodeReadOnly { get; set; }
        /// <summary>
        /// Gets or sets a value that determines whether the node name shows extension.
        /// </summary>
        public bool ShowExtension { get => _showExtension && Link.Type != FileSystemLinkType.Directory; set => _showExtension = value; }

        /// <summary>
        /// Created by the node for each link it lists, and raised through the explorer's Resolving
        /// event before any child node is built.
        /// </summary>
        internal VirtualFileExplorerResolveEventArgs(VirtualFileExplorerNode parent, IFileSystemLink link) : base(link)
        {
            Parent = parent ?? throw new ArgumentNullException(nameof(parent));
            // Files show their extension by default, and the ShowExtension getter always hides it
            // for directories.
            ShowExtension = link.Type == FileSystemLinkType.File;
            // Every link is kept unless a Resolving handler opts it out.
            Include = true;
        }
    }
}
