/*
 * Checks file and directory links of the local file system in a fresh temporary folder per test:
 * writing, listing, parent checks, renaming, moving, deleting and the read-only flag. Each rename
 * or move returns a new link, and the old link still names the old path.
 */
using System;
using System.IO;
using System.Linq;
using FenraNix.IO;
using Xunit;

// One test class at a time: Mono's runtime crashed loading assemblies on two test threads at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FenraNix.IO.Tests
{
    /// <summary>
    /// Links of the local file system over a temporary folder.
    /// </summary>
    public sealed class LocalLinksTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "fnio-" + Guid.NewGuid().ToString("N"));
        private readonly DirectoryLink _root;

        /// <summary>
        /// xUnit builds a new instance for each test, so the folder is made and deleted once per
        /// test.
        /// </summary>
        public LocalLinksTests()
        {
            Directory.CreateDirectory(_dir);
            _root = FileSystem.Local.GetDirectory(_dir);
        }

        public void Dispose() => Directory.Delete(_dir, true);

        [Fact]
        public void Links_write_list_rename_move_and_delete()
        {
            var sub = _root.GetDirectory("sub");
            sub.Create();
            var file = _root.GetFile("a.txt");
            Assert.False(file.Exists);
            file.Write(new MemoryStream(new byte[] { 1, 2, 3 }), false);

            Assert.True(file.Exists);
            // With false as the second argument, writing over an existing file throws IOException.
            Assert.Throws<IOException>(() => file.Write(Stream.Null, false));
            // The folder is listed before the file, although "a.txt" sorts before "sub" by name.
            Assert.Equal(new FileSystemStructureLink[] { sub, file }, _root.GetLinks());
            Assert.Equal(_root, file.Parent);
            Assert.True(file.CanWrite);

            var renamed = file.Rename("b.txt");
            Assert.Equal("b.txt", renamed.Name);
            Assert.IsType<FileLink>(renamed);
            // Rename returns a new link, and the original link now names a file that is gone.
            Assert.False(file.Exists);

            var moved = renamed.MoveTo(sub);
            Assert.Equal(Path.Combine(_dir, "sub", "b.txt"), moved.FullName);
            // IsParentOf holds for any ancestor, not just the direct parent, and never for the
            // link itself.
            Assert.True(_root.IsParentOf(moved) && sub.IsParentOf(moved));
            Assert.False(moved.IsParentOf(sub) || sub.IsParentOf(sub));

            // Deleting the folder also removes the moved file inside it.
            sub.Delete();
            Assert.Empty(_root.GetLinks());
        }

        [Fact]
        public void A_read_only_file_cannot_be_written()
        {
            var file = _root.GetFile("r.txt");
            file.Write(Stream.Null, true);
            new FileInfo(file.FullName).IsReadOnly = true;

            Assert.False(file.CanWrite);
            // A link fetched again by its full path equals the first one.
            Assert.Equal(file, FileSystem.Local.GetFile(file.FullName));
        }
    }
}
