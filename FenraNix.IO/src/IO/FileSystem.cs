using System;
using System.Collections.Generic;
using System.IO;

namespace FenraNix.IO
{
    /// <summary>
    /// A store of files and directories reached through links. <see cref="Local"/> is the disk of
    /// this machine; other stores (FTP) are created for a connection and disposed with it.
    /// </summary>
    public abstract class FileSystem : IDisposable
    {
        public static FileSystem Local { get; } = new LocalFileSystem();

        /// <summary>
        /// The file at a full path of this file system.
        /// </summary>
        public FileLink GetFile(string path)
        {
            return new FileLink(this, path);
        }
        /// <summary>
        /// The directory at a full path of this file system.
        /// </summary>
        public DirectoryLink GetDirectory(string path)
        {
            return new DirectoryLink(this, path);
        }

        protected internal virtual string Combine(string path, string name)
        {
            return path.EndsWith("/") ? path + name : path + "/" + name;
        }
        protected internal virtual string GetName(string path)
        {
            var trimmed = path.TrimEnd('/');
            return trimmed.Length == 0 ? path : trimmed.Substring(trimmed.LastIndexOf('/') + 1);
        }
        /// <summary>
        /// Null for the root.
        /// </summary>
        protected internal virtual string GetParentPath(string path)
        {
            var trimmed = path.TrimEnd('/');
            var index = trimmed.LastIndexOf('/');
            if (trimmed.Length == 0 || index == -1)
                return null;

            return index == 0 ? "/" : trimmed.Substring(0, index);
        }

        protected internal abstract IList<FileSystemStructureLink> GetLinks(DirectoryLink directory);
        protected internal abstract bool FileExists(FileLink file);
        protected internal abstract bool CanWrite(FileSystemStructureLink link);
        protected internal abstract void Write(FileLink file, Stream stream, bool overwrite);
        protected internal abstract void CreateDirectory(DirectoryLink directory);
        protected internal abstract void Move(FileSystemStructureLink link, string newPath);
        protected internal abstract void Delete(FileSystemStructureLink link);

        public virtual void Dispose()
        {
        }
    }
}
