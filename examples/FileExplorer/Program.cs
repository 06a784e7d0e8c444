using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using FenraNix.IO;
using FenraNix.IO.UI;
using FenraNix.UI.WinForms;
#if EXPLORER_CONTROL
using FenraNix.UI.DevForms;
#endif

namespace FileExplorerExample
{
    /// <summary>
    /// A window over a folder (a sample folder in the temp directory by default) with a button that
    /// picks a file through the select-file dialog, and the explorer tree of the folder. "--select"
    /// opens the dialog at start.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            var folder = args.Length > 0 && !args[0].StartsWith("--") ? args[0] : CreateSampleFolder();
            var selectAtStart = Array.IndexOf(args, "--select") >= 0;

#if EXPLORER_CONTROL
            DevFormsPlatform.Initialize();
#else
            WinFormsPlatform.Initialize();
#endif
            WinFormsPlatform.Run(async () =>
            {
                try
                {
                    await ShowExplorerAsync(FileSystem.Local.GetDirectory(folder), selectAtStart);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                }
            });
        }

        private static Task ShowExplorerAsync(DirectoryLink root, bool selectAtStart)
        {
            var form = new Form { Text = "File explorer - " + root.FullName, Width = 640, Height = 520 };
            var status = new Label { Dock = DockStyle.Bottom, Height = 28, TextAlign = System.Drawing.ContentAlignment.MiddleLeft, Text = root.FullName };
            var select = new Button { Dock = DockStyle.Top, Height = 32, Text = "Select file..." };
            select.Click += (s, e) =>
            {
                var file = FileExplorer.SelectFile(root);
                status.Text = "Selected: " + (file?.FullName ?? "(nothing)");
                Console.WriteLine(status.Text);
            };
            if (selectAtStart)
                form.Shown += (s, e) => form.BeginInvoke(new Action(select.PerformClick));

#if EXPLORER_CONTROL
            var explorer = new FileExplorerControl
            {
                Dock = DockStyle.Fill,
                Explorer = new VirtualFileExplorer { Root = new VirtualFileExplorerNode(root), ShowRoot = true },
            };
            explorer.SelectedLinkChanged += (s, e) => status.Text = e.Node.Link?.FullName;
            explorer.FileOpen += (s, e) => status.Text = "Open: " + e.Node.Link.FullName;
            form.Controls.Add(explorer);
#endif
            form.Controls.Add(select);
            form.Controls.Add(status);

            var closed = new TaskCompletionSource<bool>();
            form.FormClosed += (s, e) => closed.SetResult(true);
            form.Show();
            return closed.Task;
        }

        private static string CreateSampleFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "FileExplorerExample");
            Directory.CreateDirectory(Path.Combine(folder, "Documents"));
            Directory.CreateDirectory(Path.Combine(folder, "Pictures"));
            System.IO.File.WriteAllText(Path.Combine(folder, "Documents", "report.md"), "# Report");
            System.IO.File.WriteAllText(Path.Combine(folder, "Documents", "notes.txt"), "Notes");
            System.IO.File.WriteAllText(Path.Combine(folder, "readme.md"), "Sample folder");
            System.IO.File.WriteAllText(Path.Combine(folder, "todo.txt"), "Todo");
            return folder;
        }
    }
}
