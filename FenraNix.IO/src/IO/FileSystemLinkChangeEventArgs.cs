namespace FenraNix.IO
{
    /// <summary>
    /// Raised for a link whose file or directory changed.
    /// </summary>
    public class FileSystemLinkChangeEventArgs : FileSystemLinkEventArgs
    {
        public FileSystemLinkChangeEventArgs(IFileSystemLink link) : base(link)
        {
        }
    }
}
