/*
 * Checks the select-link dialog's model over a virtual explorer of a temporary folder. In file
 * mode it lists folders before files. Enter moves into a folder, and Select turns the chosen rows
 * into SelectedNodes. Without file mode only folders are listed.
 */
using System;
using System.IO;
using System.Linq;
using FenraNix.IO.UI.ViewModels;
using Xunit;

namespace FenraNix.IO.Tests
{
    /// <summary>
    /// The select-file dialog's model: folders first, Enter opens a folder or "..", Select returns files.
    /// </summary>
    public sealed class SelectLinkViewModelTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "fnio-" + Guid.NewGuid().ToString("N"));

        public void Dispose() => Directory.Delete(_dir, true);

        [Fact]
        public void Enter_opens_folders_and_Select_returns_the_file()
        {
            Directory.CreateDirectory(Path.Combine(_dir, "docs"));
            System.IO.File.WriteAllText(Path.Combine(_dir, "a.md"), "a");
            System.IO.File.WriteAllText(Path.Combine(_dir, "docs", "r.md"), "r");
            var explorer = new VirtualFileExplorer { Root = new VirtualFileExplorerNode(FileSystem.Local.GetDirectory(_dir)) };
            var model = new SelectLinkViewModel { Root = explorer.Root, SelectFileMode = true };

            Assert.Equal(new[] { "docs", "a.md" }, model.Items.Select(x => x.Name));
            // With no row chosen, Enter goes into docs, the first item, even though the call
            // throws OperationCanceledException.
            Assert.Throws<OperationCanceledException>(() => model.Enter());
            // Inside a folder, the first item is ".." for going back up.
            Assert.Equal(new[] { "..", "r.md" }, model.Items.Select(x => x.Name));

            // Index 1 is r.md, since ".." takes index 0.
            model.ItemsSelectedRowsReal = new object[] { model.Items[1] };
            model.Select();
            Assert.Equal(Path.Combine(_dir, "docs", "r.md"), model.SelectedNodes.Single().Link.FullName);
            Assert.Equal(new[] { "docs" }, new SelectLinkViewModel { Root = explorer.Root }.Items.Select(x => x.Name));
        }
    }
}
