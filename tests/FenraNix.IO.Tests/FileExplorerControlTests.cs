/*
 * Drives the file explorer tree control against a temporary folder of the local file system, on
 * one shared UI thread. Each test builds a virtual explorer over the folder and runs its control
 * work on that thread through Ui, which calls a function via Control.Invoke and returns its
 * result. The sort and handle tests read rows straight from the tree. The double-click test shows
 * the control in a form and sends real pointer and key input through the xdotool program, so it
 * needs a display and that program. Dispose deletes the folder, which each test creates first.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using FenraNix.IO.UI;
using FenraNix.UI.DevForms;
using Xunit;

namespace FenraNix.IO.Tests
{
    /// <summary>
    /// The explorer tree control sorts by type (folders first), then priority (0 last), then name,
    /// and a double-click opens a file (a rename is F2's alone).
    /// </summary>
    public sealed class FileExplorerControlTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own folder name, so tests never share files.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "fnio-" + Guid.NewGuid().ToString("N"));

        public void Dispose() => Directory.Delete(_dir, true);

        // The platform and the controls live on one STA thread that pumps messages and, as in the
        // platform tests, stays alive until the process ends: under Mono a WinForms thread that
        // exits after making handles can crash the test host, and a second one shows no window.
        private static readonly Lazy<Control> s_ui = new Lazy<Control>(() =>
        {
            // Lazy runs this once, on first use. The caller waits until the thread has created the
            // invoker's handle, because Invoke needs a handle on the target thread.
            Control invoker = null;
            var ready = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                // The platform is set up on the same thread that will own the controls.
                DevFormsPlatform.Initialize();
                invoker = new Control();
                // CreateControl gives the invoker a handle bound to this thread, so later Invoke
                // calls run here.
                invoker.CreateControl();
                ready.Set();
                // Application.Run with no form pumps messages for every control created on this
                // thread.
                Application.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            // A background thread does not keep the process alive after the tests finish.
            thread.IsBackground = true;
            thread.Start();
            ready.Wait();
            return invoker;
        });

        /// <summary>
        /// Runs the function synchronously on the UI thread and casts the boxed result back. An
        /// exception thrown there is rethrown to the caller.
        /// </summary>
        private static T Ui<T>(Func<T> function) => (T)s_ui.Value.Invoke(function);

        [Fact]
        public void Tree_sorts_by_type_then_priority_then_name()
        {
            Directory.CreateDirectory(Path.Combine(_dir, "docs"));
            foreach (var name in new[] { "b.txt", "a.md", "z.txt" })
                System.IO.File.WriteAllText(Path.Combine(_dir, name), name);
            var explorer = new VirtualFileExplorer { Root = new VirtualFileExplorerNode(FileSystem.Local.GetDirectory(_dir)) };
            // Priority 1 puts z.txt ahead of the other files, which keep priority 0, but still
            // after the folder.
            explorer.Root.Nodes.Single(x => x.VirtualName == "z.txt").Priority = 1;

            var names = Ui(() =>
            {
                using (var control = new FileExplorerControl { Explorer = explorer })
                {
                    // Reading Handle forces the control and its tree to be created before the rows
                    // are read.
                    Assert.NotEqual(IntPtr.Zero, control.Handle);
                    var tree = control.Controls.OfType<TreeList>().Single();
                    return tree.Nodes.Select(n => ((FileExplorerControl.TreeNodeModel)tree.GetDataRecordByNode(n)).DisplayName).ToArray();
                }
            });
            // The folder comes first, then z.txt by priority, then the remaining files by name.
            Assert.Equal(new[] { "docs", "z.txt", "a.md", "b.txt" }, names);
        }

        [Fact]
        public void A_recreated_handle_shows_the_tree_again()
        {
            Directory.CreateDirectory(_dir);
            System.IO.File.WriteAllText(Path.Combine(_dir, "a.txt"), "a");
            var explorer = new VirtualFileExplorer { Root = new VirtualFileExplorerNode(FileSystem.Local.GetDirectory(_dir)) };

            var (same, count) = Ui(() =>
            {
                using (var control = new FileExplorerControl { Explorer = explorer })
                {
                    Assert.NotEqual(IntPtr.Zero, control.Handle);
                    // RecreateHandle is non-public, so it is called through reflection to destroy
                    // and rebuild the window handle.
                    typeof(Control).GetMethod("RecreateHandle", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(control, null);
                    return (control.Explorer == explorer, control.Controls.OfType<TreeList>().Single().Nodes.Count);
                }
            });
            Assert.True(same);
            // The tree shows its one file again, and the control keeps the same explorer.
            Assert.Equal(1, count);
        }

        [Fact]
        public void A_double_click_on_a_file_opens_it_without_a_rename_editor_also_after_a_rename_cancelled_by_Escape()
        {
            Directory.CreateDirectory(_dir);
            foreach (var name in new[] { "a.txt", "b.txt" })
                System.IO.File.WriteAllText(Path.Combine(_dir, name), name);
            var explorer = new VirtualFileExplorer { Root = new VirtualFileExplorerNode(FileSystem.Local.GetDirectory(_dir)) };
            Form form = null;
            FileExplorerControl control = null;
            string opened = null;
            Ui(() =>
            {
                control = new FileExplorerControl { Explorer = explorer, Dock = DockStyle.Fill };
                control.FileOpen += (s, e) => opened = e.Node.Link.Name;
                form = new Form { Width = 400, Height = 300 };
                form.Controls.Add(control);
                form.Show();
                // Ui needs a result, so the form is returned. The form and control are kept in
                // outer variables for the later calls.
                return form;
            });
            // The tree is backed by a DataGridView, whose rows and edit state the input steps use.
            var grid = Ui(() => control.Controls.OfType<TreeList>().Single().Controls.OfType<DataGridView>().Single());
            // Real input on the file's row: a double-click, or the keys after a click.
            void On(string name, string input)
            {
                // Finds the row whose first cell shows the name and converts that cell's rectangle
                // to screen coordinates for the pointer.
                var cell = Ui(() => grid.RectangleToScreen(grid.GetCellDisplayRectangle(0, grid.Rows.Cast<DataGridViewRow>().Single(x => Equals(x.Cells[0].FormattedValue, name)).Index, false)));
                // xdotool moves the pointer to the cell's centre, waiting until the move is done,
                // then sends the input. For example, "click --repeat 2 --delay 80 1" is a left
                // double-click with 80 ms between the clicks.
                System.Diagnostics.Process.Start("xdotool", $"mousemove --sync {cell.X + cell.Width / 2} {cell.Y + cell.Height / 2} {input}").WaitForExit();
                // Gives the UI thread time to handle the input before any state is read.
                Thread.Sleep(700);
            }

            try
            {
                On("b.txt", "click --repeat 2 --delay 80 1");
                // The double-click raised FileOpen for b.txt and left no cell in edit mode.
                Assert.Equal(("b.txt", false), (opened, Ui(() => grid.IsCurrentCellInEditMode)));
                // F2 opens the rename editor; Escape cancels it.
                On("a.txt", "click 1 key F2");
                Assert.True(Ui(() => grid.IsCurrentCellInEditMode));
                On("a.txt", "key Escape");
                On("a.txt", "click --repeat 2 --delay 80 1");
                // After the cancelled rename, a double-click still opens the file instead of
                // starting the editor again.
                Assert.Equal(("a.txt", false), (opened, Ui(() => grid.IsCurrentCellInEditMode)));
            }
            finally
            {
                // The form is closed on its own thread even when an assertion fails, so no window
                // outlives the test.
                Ui(() => { form.Close(); return 0; });
            }
        }
    }
}
