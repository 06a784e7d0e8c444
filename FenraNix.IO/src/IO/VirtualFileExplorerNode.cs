/*
 * A node of the explorer tree is either virtual, holding only a name and children added by hand,
 * or backed by a FileSystemStructureLink to a file or directory. Directory-backed nodes fill their
 * children lazily: reading Nodes on a node attached to an explorer calls Reload. Reload lists the
 * directory, lets the explorer's Resolving handlers include, rename or flag each entry, reuses
 * children whose Link matches, and swaps in a read-only list. Property setters report through
 * OnNodeChanged, and BeginEdit/EndEdit merge several changes into one notification. Create, move,
 * rename and delete act on the link first and then reload the affected directories.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FenraNix.Collections.ObjectModel;
using FenraNix.Utils;

namespace FenraNix.IO
{
    public class VirtualFileExplorerNode : VirtualFileExplorerElement
    {
        private string _virtualName;
        private bool _nodeReadOnly;
        private bool _showExtension = false;
        private int _priority;

        /// <summary>
        /// Virtual nodes get a ChildrenCollection that sets Parent on insert and remove; linked
        /// nodes start with an empty array that only Reload replaces.
        /// </summary>
        private IList<VirtualFileExplorerNode> m_nodes;
        private bool m_loaded;
        /// <summary>
        /// Nesting depth of BeginEdit calls; while it is above zero, changes only set
        /// _pendingChanges.
        /// </summary>
        private int _suppressChangesCount;
        private bool _pendingChanges;

        public bool IsVirtual => Link == null;
        /// <summary>
        /// Segments are joined with "/" from the root down; the root has no node parent, so a root
        /// "Root" with child "Docs" gives "Root/Docs".
        /// </summary>
        public string VirtualFullName => PathHelper.Combine(Parent?.VirtualFullName, VirtualName);
        public string VirtualName
        {
            // Falls back to the link's own name when no virtual name has been set.
            get => _virtualName ?? Link.Name;
            set
            {
                // Null is accepted only when a link can supply the name; blank or whitespace names
                // are rejected in every case.
                if ((value == null && Link == null) || (value != null && string.IsNullOrWhiteSpace(value)))
                    throw new ArgumentException();

                if (_virtualName != value)
                {
                    _virtualName = value;
                    OnNodeChanged(nameof(VirtualName));
                }
            }
        }
        /// <summary>
        /// For a file named "notes.md" this gives "notes" and Extension gives ".md"; directories
        /// and virtual nodes keep the full name and an empty extension.
        /// </summary>
        public string VirtualNameWithoutExtension => Type != FileSystemLinkType.File ? VirtualName : PathHelper.GetFileNameWithoutExtension(VirtualName);
        public string Extension => Type != FileSystemLinkType.File ? string.Empty : PathHelper.GetExtension(VirtualName);
        public Exception LoadException { get; private set; }
        public FileSystemStructureLink Link { get; internal set; }
        /// <summary>
        /// Nodes without a link count as directories.
        /// </summary>
        public FileSystemLinkType Type => Link?.Type ?? FileSystemLinkType.Directory;
        /// <summary>
        /// A virtual node reports read-only whatever value was set.
        /// </summary>
        public bool NodeReadOnly { get => _nodeReadOnly || IsVirtual; set { if (_nodeReadOnly != value) { _nodeReadOnly = value; OnNodeChanged(nameof(NodeReadOnly)); } } }
        public bool ShowExtension { get => _showExtension && Type != FileSystemLinkType.Directory; set { if (_showExtension != value) { _showExtension = value; OnNodeChanged(nameof(ShowExtension)); } } }
        public int Priority { get => _priority; set { if (_priority != value) { _priority = value; OnNodeChanged(nameof(Priority)); } } }

        /// <summary>
        /// Climbs node parents up to the root, whose base parent is the explorer; returns null
        /// while the tree is not attached.
        /// </summary>
        public VirtualFileExplorer Explorer => Parent?.Explorer ?? base.Parent as VirtualFileExplorer;
        public new VirtualFileExplorerNode Parent => base.Parent as VirtualFileExplorerNode;
        public IList<VirtualFileExplorerNode> Nodes
        {
            get
            {
                // Loading waits until the node is attached, because Reload throws without an
                // explorer; a detached node just returns its current list.
                if (!Loaded && Explorer != null)
                    Reload();

                return m_nodes;
            }
        }
        /// <summary>
        /// Only linked directories ever need loading; files and virtual nodes count as loaded from
        /// the start.
        /// </summary>
        public bool Loaded => m_loaded || IsVirtual || Type != FileSystemLinkType.Directory;

        public VirtualFileExplorerNode(string virtualName)
        {
            if (string.IsNullOrWhiteSpace(virtualName))
                throw new ArgumentException("Value cannot be null or whitespace.", nameof(virtualName));

            _virtualName = virtualName;
            m_nodes = new ChildrenCollection(this);
        }
        public VirtualFileExplorerNode(FileSystemStructureLink link)
        {
            if (link == null)
                throw new ArgumentNullException(nameof(link));

            Link = link;
            // Array.Empty is fixed-size, so Add on a linked node's Nodes throws; its children come
            // only from Reload.
            m_nodes = Array.Empty<VirtualFileExplorerNode>();
        }
        public VirtualFileExplorerNode(FileSystemStructureLink link, string virtualName) : this(link)
        {
            if (string.IsNullOrWhiteSpace(virtualName))
                throw new ArgumentException("Value cannot be null or whitespace.", nameof(virtualName));

            _virtualName = virtualName;
        }

        #region Operations

        /// <summary>
        /// Refresh node and associated subnodes if path contains directories.
        /// </summary>
        /// <returns>
        /// True if node or one of the children were updated.
        /// </returns>
        public bool ReloadRecursive()
        {
            // Returns true if any visited Reload changed the structure. Starting from a virtual
            // root works: its own Reload returns false, but its linked directory children are
            // still visited.
            var result = false;
            var stack = new Stack<VirtualFileExplorerNode>();
            stack.Push(this);

            while (stack.Count > 0)
            {
                var current = stack.Pop();
                // The non-short-circuiting |= makes every node reload even after an earlier one
                // returned true.
                result |= current.Reload();

                // Nodes reloads any node that is not yet loaded, but current was just reloaded and
                // counts as loaded.
                foreach (var node in current.Nodes)
                    if (node.Loaded && !node.IsVirtual && node.Type == FileSystemLinkType.Directory)
                        stack.Push(node);
            }

            return result;
        }
        /// <summary>
        /// Refresh node and associated subnodes if necessary. Do nothing with virtual nodes.
        /// </summary>
        public bool Reload()
        {
            // Files and virtual nodes have nothing to list, so they report no change.
            if (IsVirtual || Type != FileSystemLinkType.Directory)
                return false;

            var explorer = Explorer;
            if (explorer == null)
                throw new InvalidOperationException("Can not reload node not rooted to explorer.");

            IList<FileSystemStructureLink> links = null;
            try
            {
                // Cleared on each attempt, so LoadException reflects only the latest reload.
                LoadException = null;
                links = ((DirectoryLink)Link).GetLinks();
            }
            catch (Exception ex)
            {
                // A listing failure is treated as an empty directory: any existing children are
                // detached and removed, and the error is kept in LoadException.
                links = new List<FileSystemStructureLink>();
                LoadException = ex;
            }

            var resultLinks = new List<Tuple<VirtualFileExplorerResolveEventArgs, VirtualFileExplorerNode>>();
            foreach (var link in links)
            {
                var ea = new VirtualFileExplorerResolveEventArgs(this, link);
                explorer.OnResolve(ea);

                // Entries that handlers exclude are dropped. Included ones are paired with the
                // existing child whose Link Equals the resolved link, or with null if the entry is
                // new.
                if (ea.Include)
                    resultLinks.Add(Tuple.Create(ea, m_nodes.FirstOrDefault(x => Equals(x.Link, ea.Link))));
            }

            var items = new List<VirtualFileExplorerNode>();
            // A different count forces a rebuild on its own; when counts match, the loop below
            // sets the flags if it finds a new entry.
            var rebuildStructure = resultLinks.Count != m_nodes.Count;
            var rebuildContent = rebuildStructure;
            // The new children are ordered by their resolved virtual names.
            foreach (var pair in resultLinks.OrderBy(x => x.Item1.VirtualName))
            {
                var ea = pair.Item1;
                var item = pair.Item2;

                if (item == null)
                {
                    // The initializer runs before SetChild, so Explorer is still null and these
                    // property sets raise no NodeChanged.
                    item = new VirtualFileExplorerNode(ea.Link, ea.VirtualName)
                    {
                        ShowExtension = ea.ShowExtension,
                        NodeReadOnly = ea.NodeReadOnly
                    };
                    SetChild(item, true);
                    rebuildStructure = true;
                    rebuildContent = true;
                }
                else
                {
                    // Batches the updates below into at most one NodeChanged at EndEdit; assigning
                    // Link alone raises nothing.
                    item.BeginEdit();

                    item.Link = ea.Link;

                    if (ea.VirtualName != item.VirtualName)
                    {
                        item.VirtualName = ea.VirtualName;
                        rebuildStructure = true;
                    }
                    if (ea.ShowExtension != item.ShowExtension)
                    {
                        item.ShowExtension = ea.ShowExtension;
                        rebuildStructure = true;
                    }
                    if (ea.NodeReadOnly != item.NodeReadOnly)
                    {
                        item.NodeReadOnly = ea.NodeReadOnly;
                        rebuildStructure = true;
                    }

                    item.EndEdit();
                }

                items.Add(item);
            }

            // Only added or removed entries (rebuildContent) replace the list and raise a
            // structure event. Changes that only touch properties were already reported by each
            // item's EndEdit and just make the method return true.
            if (rebuildStructure)
            {
                if (rebuildContent)
                {
                    // Children missing from the new list are detached, so their Parent and
                    // Explorer become null.
                    var removed = new HashSet<VirtualFileExplorerNode>(m_nodes);
                    foreach (var item in items)
                        removed.Remove(item);

                    foreach (var item in removed)
                        SetChild(item, false);

                    // The list is read-only, so callers cannot add to a linked directory's Nodes.
                    m_nodes = items.AsReadOnly();
                    m_loaded = true;
                    OnNodeStructureChanged();
                }
            }

            // Set even when nothing changed, so the next read of Nodes does not reload again.
            m_loaded = true;
            return rebuildStructure;
        }
        /// <summary>
        /// Create file '.md' extension.
        /// </summary>
        public VirtualFileExplorerNode CreateNewFile()
        {
            if (IsVirtual)
                throw new InvalidOperationException();

            if (Type != FileSystemLinkType.Directory)
                throw new InvalidOperationException("Can not add file to file.");

            // Get name
            const string nameBase = "Dokument";
            const string extension = ".md";

            var index = 0;
            var newName = nameBase + extension;
            // Tries "Dokument.md", then "Dokument 1.md", "Dokument 2.md" and so on, comparing
            // against the children's link names rather than their virtual names.
            while (Nodes.Any(x => x.Link.Name == newName))
                newName = nameBase + " " + ++index + extension;

            // Create
            var file = ((DirectoryLink)Link).GetFile(newName);
            // Writing Stream.Null creates the file with no content, replacing any existing file of
            // that name.
            file.Write(Stream.Null, overwrite: true);

            Reload();

            // Returns null when no child's link compares equal with ==, for example when a
            // Resolving handler excluded the new entry.
            return Nodes.FirstOrDefault(x => x.Link == file);
        }
        public VirtualFileExplorerNode CreateDirectoryFile()
        {
            if (IsVirtual)
                throw new InvalidOperationException();

            if (Type != FileSystemLinkType.Directory)
                throw new InvalidOperationException("Can not add directory to file.");

            // Get new name
            const string nameBase = "Folder";

            var index = 0;
            // Directory names start at "Folder 1", while file names start without a number.
            var newName = nameBase + " " + ++index;
            while (Nodes.Any(x => x.Link.Name == newName))
                newName = nameBase + " " + ++index;

            // Create directory
            var directory = ((DirectoryLink)Link).GetDirectory(newName);
            directory.Create();

            Reload();

            return Nodes.FirstOrDefault(x => x.Link == directory);
        }
        public VirtualFileExplorerNode MoveTo(VirtualFileExplorerNode destination)
        {
            if (destination.IsVirtual)
                throw new InvalidOperationException();

            if (destination.Type != FileSystemLinkType.Directory)
                throw new InvalidOperationException("Can not move file/directory to file.");

            FileSystemStructureLink newLink;
            try
            {
                // The finally block reloads both the old parent and the destination even when the
                // move throws, so the tree shows whatever state the file system reached.
                newLink = Link.MoveTo((DirectoryLink)destination.Link);
            }
            finally
            {
                // After a successful move this node is gone from the old parent's listing, so that
                // reload detaches it.
                Parent?.Reload();
                destination.Reload();
            }

            return destination.Nodes.FirstOrDefault(x => x.Link == newLink);
        }
        public void Rename(string newVirtualName)
        {
            if (NodeReadOnly)
                throw new InvalidOperationException();

            // The rename happens on disk first; if it throws, the node keeps its old name and
            // link.
            var newLink = Link.Rename(newVirtualName);

            // Any custom virtual name is replaced by the link's new name, and the edit block sends
            // a single NodeChanged.
            BeginEdit();
            VirtualName = newLink.Name;
            Link = newLink;
            EndEdit();
        }
        public void Delete()
        {
            if (NodeReadOnly)
                throw new InvalidOperationException();

            try
            {
                // The finally block reloads the parent whether or not the delete succeeds; after a
                // successful delete that reload detaches this node.
                Link.Delete();
            }
            finally
            {
                Parent?.Reload();
            }
        }

        private void BeginEdit()
        {
            // Must be paired with EndEdit, or change notifications for this node stay held back.
            _suppressChangesCount++;
        }
        private void EndEdit()
        {
            _suppressChangesCount--;
            // Only the outermost EndEdit sends a notification, and only if a change was recorded
            // during the block.
            if (_suppressChangesCount == 0 && _pendingChanges)
            {
                _pendingChanges = false;
                OnNodeChanged(null);
            }
        }
        private void OnNodeChanged(string propertyName)
        {
            // A detached node has no explorer, so the change is dropped rather than kept pending.
            if (_suppressChangesCount == 0)
                Explorer?.OnNodeChanged(this);
            else
                _pendingChanges = true;
        }
        private void OnNodeStructureChanged()
        {
            // Structure changes are never batched by BeginEdit.
            Explorer?.OnNodeStructureChanged(this);
        }

        #endregion

        #region Object

        public override string ToString()
        {
            return VirtualFullName;
        }

        #endregion

        #region Nested types

        /// <summary>
        /// Keeps Parent in step with membership for virtual nodes. Inserting sets the owner as
        /// parent and throws if the node already has one, removing clears it, and any change raises
        /// a structure event on the owner.
        /// </summary>
        private class ChildrenCollection : ListCollection<VirtualFileExplorerNode>
        {
            private VirtualFileExplorerNode Owner { get; }

            public ChildrenCollection(VirtualFileExplorerNode owner)
            {
                Owner = owner;
            }

            protected override void OnItemInserting(int index, VirtualFileExplorerNode item)
            {
                Owner.SetChild(item, true);
                base.OnItemInserting(index, item);
            }
            protected override void OnItemRemoved(int index, VirtualFileExplorerNode item)
            {
                Owner.SetChild(item, false);
                base.OnItemRemoved(index, item);
            }
            protected override void OnCollectionChanged()
            {
                Owner.OnNodeStructureChanged();
            }
        }

        #endregion
    }
}
