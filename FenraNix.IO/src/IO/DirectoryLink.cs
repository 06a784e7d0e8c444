/*
 * A directory link that passes its operations to its FileSystem: listing and creating go to the
 * store, and child links are built by combining this path with a name, with no check that they
 * exist.
 */
using System.Collections.Generic;

namespace FenraNix.IO
{
    public class DirectoryLink : FileSystemStructureLink
    {
        public override FileSystemLinkType Type => FileSystemLinkType.Directory;

        public DirectoryLink(FileSystem fileSystem, string fullName) : base(fileSystem, fullName)
        {
        }

        /// <summary>
        /// The directories and files right inside this directory.
        /// </summary>
        public IList<FileSystemStructureLink> GetLinks()
        {
            return FileSystem.GetLinks(this);
        }
        public FileLink GetFile(string name)
        {
            // With the default Combine, a slash is added only when FullName lacks one, so /data
            // plus a.txt gives /data/a.txt.
            return new FileLink(FileSystem, FileSystem.Combine(FullName, name));
        }
        public DirectoryLink GetDirectory(string name)
        {
            return new DirectoryLink(FileSystem, FileSystem.Combine(FullName, name));
        }
        public void Create()
        {
            FileSystem.CreateDirectory(this);
        }
    }
}
