/*
 * Carries a link's name and whether it is a directory or a file.
 */
namespace FenraNix.IO
{
    public interface IFileSystemLink
    {
        string Name { get; }
        FileSystemLinkType Type { get; }
    }
}
