using System;

namespace FenraNix.IO
{
    /// <summary>
    /// Base for events about one file or directory link.
    /// </summary>
    public class FileSystemLinkEventArgs : EventArgs
    {
        public IFileSystemLink Link { get; }

        public FileSystemLinkEventArgs(IFileSystemLink link)
        {
            Link = link ?? throw new ArgumentNullException(nameof(link));
        }
    }
}
