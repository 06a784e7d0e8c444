/*
 * Opens a link-selection window and returns what the user picked, either one directory or file or
 * a list of them. Each public method passes two flags to SelectCore: the first picks files instead
 * of directories, and the second allows many picks. A bare DirectoryLink is first wrapped in a
 * VirtualFileExplorer, and only the explorer's Root is handed to the view model.
 */
using System.Collections.Generic;
using System.Linq;
using FenraNix.IO.UI.ViewModels;
using FenraNix.UI;

namespace FenraNix.IO.UI
{
    public static class FileExplorer
    {
        public static DirectoryLink SelectDirectory(DirectoryLink root)
        {
            // FirstOrDefault gives null when nothing was picked, and the cast throws if the first
            // link is not a DirectoryLink.
            return (DirectoryLink)SelectCore(root, false, false).FirstOrDefault();
        }
        public static DirectoryLink SelectDirectory(VirtualFileExplorer explorer)
        {
            return (DirectoryLink)SelectCore(explorer, false, false).FirstOrDefault();
        }
        public static IList<DirectoryLink> SelectDirectories(DirectoryLink root)
        {
            // Cast throws InvalidCastException if any picked link is of another type, and an empty
            // pick yields an empty list.
            return SelectCore(root, false, true).Cast<DirectoryLink>().ToList();
        }
        public static IList<DirectoryLink> SelectDirectories(VirtualFileExplorer explorer)
        {
            return SelectCore(explorer, false, true).Cast<DirectoryLink>().ToList();
        }

        public static FileLink SelectFile(DirectoryLink root)
        {
            return (FileLink)SelectCore(root, true, false).FirstOrDefault();
        }
        public static FileLink SelectFile(VirtualFileExplorer explorer)
        {
            return (FileLink)SelectCore(explorer, true, false).FirstOrDefault();
        }
        public static IList<FileLink> SelectFiles(DirectoryLink root)
        {
            return SelectCore(root, true, true).Cast<FileLink>().ToList();
        }
        public static IList<FileLink> SelectFiles(VirtualFileExplorer explorer)
        {
            return SelectCore(explorer, true, true).Cast<FileLink>().ToList();
        }

        private static IList<FileSystemStructureLink> SelectCore(DirectoryLink root, bool selectFileMode, bool selectManyMode)
        {
            return SelectCore(new VirtualFileExplorer { Root = new VirtualFileExplorerNode(root), ShowRoot = true }, selectFileMode, selectManyMode);
        }
        private static IList<FileSystemStructureLink> SelectCore(VirtualFileExplorer explorer, bool selectFileMode, bool selectManyMode)
        {
            // Casting to the base type lets both branches of the conditional share one type.
            SelectLinkViewModel viewModel = selectManyMode
                ? (SelectLinkViewModel)new SelectLinksViewModel()
                : new SelectLinkViewModel();

            viewModel.Root = explorer.Root;
            viewModel.SelectFileMode = selectFileMode;
            viewModel.SelectManyMode = selectManyMode;

            UIManager.ShowWindowAsync(viewModel);

            // A null SelectedNodes becomes an empty array, so this method never returns null.
            return viewModel.SelectedNodes?.Select(x => x.Link).ToArray() ?? new FileSystemStructureLink[0];
        }
    }
}
