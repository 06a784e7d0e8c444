/*
 * Hosts a tree of VirtualFileExplorerNode objects under a single root and passes events from that
 * tree on to subscribers. Nodes find this explorer by walking up their Parent chain. They call the
 * internal OnResolve, OnNodeChanged and OnNodeStructureChanged methods, which raise Resolving or
 * NodeChanged with the matching change kind. The Root setter detaches the previous root before
 * attaching the new one, so the old root no longer resolves to this explorer.
 */
using System;

namespace FenraNix.IO
{
    public class VirtualFileExplorer : VirtualFileExplorerElement
    {
        private VirtualFileExplorerNode _root;

        public event EventHandler<VirtualFileExplorerResolveEventArgs> Resolving;
        public event EventHandler<VirtualFileExplorerNodeChangedEventArgs> NodeChanged;

        public VirtualFileExplorerNode Root
        {
            get => _root;
            set
            {
                if (value == null)
                    throw new ArgumentNullException(nameof(value));

                // Assigning the current root again does nothing: no parent reset and no
                // RootReplace event.
                if (!ReferenceEquals(_root, value))
                {
                    if (_root != null)
                        SetChild(_root, false);

                    _root = value;
                    // SetChild throws InvalidOperationException if the new node already has a
                    // parent; by then the old root is detached and _root already points at the new
                    // node.
                    SetChild(value, true);
                    OnRootChanged(_root);
                }
            }
        }
        public bool ShowRoot { get; set; }

        public VirtualFileExplorer()
        {
            // Every explorer starts with a virtual root named "Root", which has no link and
            // children that are added by hand.
            Root = new VirtualFileExplorerNode("Root");
        }

        internal void OnResolve(VirtualFileExplorerResolveEventArgs e)
        {
            // Handlers may change Include, VirtualName, ShowExtension or NodeReadOnly on the args,
            // and Reload reads those values after this call returns.
            Resolving?.Invoke(this, e);
        }

        private void OnRootChanged(VirtualFileExplorerNode node)
        {
            NodeChanged?.Invoke(this, new VirtualFileExplorerNodeChangedEventArgs(VirtualFileExplorerNodeChange.RootReplace, node));
        }
        internal void OnNodeChanged(VirtualFileExplorerNode node)
        {
            NodeChanged?.Invoke(this, new VirtualFileExplorerNodeChangedEventArgs(VirtualFileExplorerNodeChange.Property, node));
        }
        internal void OnNodeStructureChanged(VirtualFileExplorerNode node)
        {
            NodeChanged?.Invoke(this, new VirtualFileExplorerNodeChangedEventArgs(VirtualFileExplorerNodeChange.Structure, node));
        }

        public override string ToString()
        {
            return Root?.ToString() ?? "[No root]";
        }
    }
}
