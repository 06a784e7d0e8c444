/*
 * Implements the file-system operations with System.IO on this machine's paths. Listings come from
 * DirectoryInfo, writes copy the caller's stream into a FileStream, and Move and Delete choose the
 * Directory or File API from the link's Type.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace FenraNix.IO
{
    /// <summary>
    /// The disk of this machine (<see cref="FileSystem.Local"/>); paths are the system's own.
    /// </summary>
    internal class LocalFileSystem : FileSystem
    {
        protected internal override string Combine(string path, string name) => Path.Combine(path, name);
        protected internal override string GetName(string path) => Path.GetFileName(path);
        /// <summary>
        /// Path.GetDirectoryName returns null for a root path, which makes Parent null at the root.
        /// </summary>
        protected internal override string GetParentPath(string path) => Path.GetDirectoryName(path);

        protected internal override IList<FileSystemStructureLink> GetLinks(DirectoryLink directory)
        {
            var info = new DirectoryInfo(directory.FullName);
            // Directories are listed before files, matching the order of FileSystemLinkType.
            return info.GetDirectories().Select(x => (FileSystemStructureLink)new DirectoryLink(this, x.FullName))
                .Concat(info.GetFiles().Select(x => new FileLink(this, x.FullName)))
                .ToList();
        }
        protected internal override bool FileExists(FileLink file) => System.IO.File.Exists(file.FullName);
        protected internal override bool CanWrite(FileSystemStructureLink link)
        {
            // Only the read-only attribute is checked.
            return (System.IO.File.GetAttributes(link.FullName) & FileAttributes.ReadOnly) == 0;
        }
        protected internal override void Write(FileLink file, Stream stream, bool overwrite)
        {
            // CreateNew throws an IOException when the file exists, and Create truncates it.
            // Copying starts at the stream's current position, and the stream is not disposed
            // here.
            using (var output = new FileStream(file.FullName, overwrite ? FileMode.Create : FileMode.CreateNew))
                stream.CopyTo(output);
        }
        protected internal override void CreateDirectory(DirectoryLink directory) => Directory.CreateDirectory(directory.FullName);
        protected internal override void Move(FileSystemStructureLink link, string newPath)
        {
            if (link.Type == FileSystemLinkType.Directory)
                Directory.Move(link.FullName, newPath);
            else
                System.IO.File.Move(link.FullName, newPath);
        }
        protected internal override void Delete(FileSystemStructureLink link)
        {
            // The recursive flag deletes the directory's whole contents.
            if (link.Type == FileSystemLinkType.Directory)
                Directory.Delete(link.FullName, true);
            else
                System.IO.File.Delete(link.FullName);
        }
    }
}
