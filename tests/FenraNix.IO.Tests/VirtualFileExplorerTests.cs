/*
 * Tests the virtual explorer tree over a temporary folder that holds docs, b.txt and a.md,
 * collecting every NodeChanged event in a list. Nodes sort by virtual name, reload in place, and
 * pass through the Resolving event, which can hide, rename or lock each link. Rename, MoveTo,
 * Delete and the create methods change the disk and the tree together. A virtual root holds linked
 * folders but is itself read-only.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FenraNix.IO;
using Xunit;

namespace FenraNix.IO.Tests
{
    /// <summary>
    /// The virtual tree over a temporary folder of the local file system.
    /// </summary>
    public sealed class VirtualFileExplorerTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "fnio-" + Guid.NewGuid().ToString("N"));
        private readonly VirtualFileExplorer _explorer = new VirtualFileExplorer();
        /// <summary>
        /// Keeps every change event, so tests can count structure and property changes.
        /// </summary>
        private readonly List<VirtualFileExplorerNodeChangedEventArgs> _changes = new List<VirtualFileExplorerNodeChangedEventArgs>();

        public VirtualFileExplorerTests()
        {
            Directory.CreateDirectory(Path.Combine(_dir, "docs"));
            System.IO.File.WriteAllText(Path.Combine(_dir, "b.txt"), "b");
            System.IO.File.WriteAllText(Path.Combine(_dir, "a.md"), "a");
            // The root is named "Root", which becomes the first part of each node's
            // VirtualFullName.
            _explorer.Root = new VirtualFileExplorerNode(FileSystem.Local.GetDirectory(_dir), "Root");
            _explorer.NodeChanged += (s, e) => _changes.Add(e);
        }

        public void Dispose() => Directory.Delete(_dir, true);

        /// <summary>
        /// Finds a direct child of the root by its virtual name. Single throws if the name is
        /// missing or appears twice.
        /// </summary>
        private VirtualFileExplorerNode Node(string name) => _explorer.Root.Nodes.Single(x => x.VirtualName == name);
        private string[] Names() => _explorer.Root.Nodes.Select(x => x.VirtualName).ToArray();

        [Fact]
        public void Load_lists_the_folder_by_name_with_types_and_paths()
        {
            // Children sort by name only, so the folder sits among the files.
            Assert.Equal(new[] { "a.md", "b.txt", "docs" }, Names());
            Assert.Equal(FileSystemLinkType.Directory, Node("docs").Type);
            // VirtualFullName joins the virtual names with '/', starting at the root's name.
            Assert.Equal("Root/a.md", Node("a.md").VirtualFullName);
            Assert.Equal(".md", Node("a.md").Extension);
            Assert.True(Node("a.md").ShowExtension);
            // The load counts as exactly one structure change even though the handler was attached
            // after Root was set, so the folder had not been read at that point.
            Assert.Single(_changes, x => x.ChangeType == VirtualFileExplorerNodeChange.Structure);
        }

        [Fact]
        public void Reload_keeps_nodes_and_reports_only_real_changes()
        {
            var a = Node("a.md");
            // Reload returns false when nothing changed on disk, and it keeps the same node
            // objects.
            Assert.False(_explorer.Root.Reload());
            Assert.Same(a, Node("a.md"));

            System.IO.File.WriteAllText(Path.Combine(_dir, "c.txt"), "c");
            // A new file makes Reload return true. The new node is placed in order, and existing
            // nodes stay the same instances.
            Assert.True(_explorer.Root.Reload());
            Assert.Same(a, Node("a.md"));
            Assert.Equal(new[] { "a.md", "b.txt", "c.txt", "docs" }, Names());
        }

        [Fact]
        public void A_missing_folder_keeps_its_load_error()
        {
            Directory.Delete(Path.Combine(_dir, "docs"));
            var node = new VirtualFileExplorerNode(FileSystem.Local.GetDirectory(Path.Combine(_dir, "docs")));
            _explorer.Root = node;

            Assert.Empty(node.Nodes);
            // A folder that cannot be read leaves Nodes empty and keeps the exception in
            // LoadException instead of throwing it.
            Assert.NotNull(node.LoadException);
        }

        [Fact]
        public void Resolving_hides_renames_and_locks_nodes()
        {
            // The handler runs for each link while loading. Include = false hides the link,
            // VirtualName shows it under another name, and NodeReadOnly locks it.
            _explorer.Resolving += (s, e) =>
            {
                if (e.Link.Name == "b.txt")
                    e.Include = false;
                if (e.Link.Name == "a.md")
                {
                    e.VirtualName = "Notes.md";
                    e.ShowExtension = false;
                    e.NodeReadOnly = true;
                }
            };
            // Reload makes the handler apply to the children.
            _explorer.Root.Reload();

            // "docs" sorts before "Notes.md", so names compare without regard to case. An ordinal
            // comparison would put the capital N first.
            Assert.Equal(new[] { "docs", "Notes.md" }, Names());
            var notes = Node("Notes.md");
            Assert.Equal("a.md", notes.Link.Name);
            Assert.Equal("Notes", notes.VirtualNameWithoutExtension);
            Assert.False(notes.ShowExtension);
            Assert.True(notes.NodeReadOnly);
            // A read-only node refuses rename and delete with InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => notes.Rename("x.md"));
            Assert.Throws<InvalidOperationException>(() => notes.Delete());
        }

        [Fact]
        public void Rename_renames_the_file_and_raises_one_change()
        {
            var node = Node("a.md");
            // Clears the structure change from the first load, so only the rename's events are
            // counted.
            _changes.Clear();
            node.Rename("z.md");

            Assert.True(System.IO.File.Exists(Path.Combine(_dir, "z.md")));
            Assert.False(System.IO.File.Exists(Path.Combine(_dir, "a.md")));
            Assert.Equal("z.md", node.VirtualName);
            Assert.Equal(Path.Combine(_dir, "z.md"), node.Link.FullName);
            // The same node object survives the rename with a new name and link, and exactly one
            // property change names it.
            Assert.Single(_changes, x => x.ChangeType == VirtualFileExplorerNodeChange.Property && x.Node == node);
        }

        [Fact]
        public void MoveTo_moves_the_file_and_reloads_both_folders()
        {
            var docs = Node("docs");
            Assert.Empty(docs.Nodes);
            // MoveTo returns the node in its new place. Both the root and docs reload, so b.txt
            // leaves the root and appears under docs.
            var moved = Node("b.txt").MoveTo(docs);

            Assert.True(System.IO.File.Exists(Path.Combine(_dir, "docs", "b.txt")));
            Assert.Equal(new[] { "a.md", "docs" }, Names());
            Assert.Equal(new[] { "b.txt" }, docs.Nodes.Select(x => x.VirtualName));
            // A file node cannot be a move target.
            Assert.Throws<InvalidOperationException>(() => Node("a.md").MoveTo(docs.Nodes[0]));
        }

        [Fact]
        public void Delete_removes_the_file_and_the_node()
        {
            var node = Node("b.txt");
            node.Delete();

            Assert.False(System.IO.File.Exists(Path.Combine(_dir, "b.txt")));
            Assert.Equal(new[] { "a.md", "docs" }, Names());
            // The deleted node is detached from its parent.
            Assert.Null(node.Parent);
        }

        [Fact]
        public void Create_adds_numbered_files_and_folders()
        {
            var root = _explorer.Root;
            // The first new file takes the plain name "Dokument.md" and is empty. The second finds
            // that name taken and becomes "Dokument 1.md".
            root.CreateNewFile();
            root.CreateNewFile();
            // The new folder is numbered from 1 and shows in the tree at once. A file node cannot
            // create children.
            root.CreateDirectoryFile();

            Assert.Equal(0, new FileInfo(Path.Combine(_dir, "Dokument.md")).Length);
            Assert.True(System.IO.File.Exists(Path.Combine(_dir, "Dokument 1.md")));
            Assert.True(Directory.Exists(Path.Combine(_dir, "Folder 1")));
            Assert.Contains("Folder 1", Names());
            Assert.Throws<InvalidOperationException>(() => Node("a.md").CreateNewFile());
        }

        [Fact]
        public void A_virtual_root_holds_linked_folders_and_is_read_only()
        {
            // A node built from a name alone has no link, so it is virtual and read-only.
            var root = new VirtualFileExplorerNode("Places");
            _explorer.Root = root;
            // Adding a child to the virtual root gives the child the root's explorer and raises a
            // structure change on the root.
            root.Nodes.Add(new VirtualFileExplorerNode(FileSystem.Local.GetDirectory(Path.Combine(_dir, "docs")), "Documents"));

            Assert.True(root.IsVirtual && root.NodeReadOnly);
            Assert.Equal("Places/Documents", root.Nodes[0].VirtualFullName);
            Assert.Same(_explorer, root.Nodes[0].Explorer);
            Assert.Contains(_changes, x => x.ChangeType == VirtualFileExplorerNodeChange.Structure && x.Node == root);
            // A node that already belongs to one explorer cannot become the root of another.
            Assert.Throws<InvalidOperationException>(() => new VirtualFileExplorer().Root = root.Nodes[0]);
        }
    }
}
