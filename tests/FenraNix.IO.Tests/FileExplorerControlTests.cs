using System;
using System.IO;
using System.Linq;
using System.Threading;
using DevExpress.XtraTreeList;
using FenraNix.IO.UI;
using FenraNix.UI.DevForms;
using Xunit;

namespace FenraNix.IO.Tests
{
    /// <summary>
    /// The explorer tree control sorts by type (folders first), then priority (0 last), then name.
    /// </summary>
    public sealed class FileExplorerControlTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "fnio-" + Guid.NewGuid().ToString("N"));

        public void Dispose() => Directory.Delete(_dir, true);

        [Fact]
        public void Tree_sorts_by_type_then_priority_then_name()
        {
            Directory.CreateDirectory(Path.Combine(_dir, "docs"));
            foreach (var name in new[] { "b.txt", "a.md", "z.txt" })
                System.IO.File.WriteAllText(Path.Combine(_dir, name), name);
            var explorer = new VirtualFileExplorer { Root = new VirtualFileExplorerNode(FileSystem.Local.GetDirectory(_dir)) };
            explorer.Root.Nodes.Single(x => x.VirtualName == "z.txt").Priority = 1;

            string[] names = null;
            Exception error = null;
            // The platform and the control live on an STA thread that, as in the platform tests,
            // stays alive until the process ends: under Mono a WinForms thread that exits after
            // making handles can crash the test host.
            var done = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                try
                {
                    DevFormsPlatform.Initialize();
                    using (var control = new FileExplorerControl { Explorer = explorer })
                    {
                        Assert.NotEqual(IntPtr.Zero, control.Handle);
                        var tree = control.Controls.OfType<TreeList>().Single();
                        names = tree.Nodes.Select(n => ((FileExplorerControl.TreeNodeModel)tree.GetDataRecordByNode(n)).DisplayName).ToArray();
                    }
                }
                catch (Exception ex) { error = ex; }
                done.Set();
                Thread.Sleep(Timeout.Infinite);
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            done.Wait();

            Assert.Null(error);
            Assert.Equal(new[] { "docs", "z.txt", "a.md", "b.txt" }, names);
        }
    }
}
