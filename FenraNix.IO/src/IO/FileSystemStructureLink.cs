using System;
using FenraNix.Utils;

namespace FenraNix.IO
{
    /// <summary>
    /// A file or directory of a <see cref="IO.FileSystem"/>, named by its full path. Two links are
    /// equal when they name the same path of the same file system; a link stays valid after the
    /// item is renamed or moved only as the old path, so those operations return a new link.
    /// </summary>
    public abstract class FileSystemStructureLink : IFileSystemLink
    {
        public FileSystem FileSystem { get; }
        public string FullName { get; }
        public string Name => FileSystem.GetName(FullName);
        public abstract FileSystemLinkType Type { get; }
        public bool CanWrite => FileSystem.CanWrite(this);
        /// <summary>
        /// Null for the root of the file system.
        /// </summary>
        public DirectoryLink Parent
        {
            get
            {
                var parent = FileSystem.GetParentPath(FullName);
                return parent != null ? new DirectoryLink(FileSystem, parent) : null;
            }
        }

        protected FileSystemStructureLink(FileSystem fileSystem, string fullName)
        {
            FileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));
            FullName = fullName ?? throw new ArgumentNullException(nameof(fullName));
        }

        public FileSystemStructureLink Rename(string newName)
        {
            if (string.IsNullOrWhiteSpace(newName))
                throw new ArgumentException("Value cannot be null or whitespace.", nameof(newName));

            return MoveCore(FileSystem.Combine(FileSystem.GetParentPath(FullName), newName));
        }
        public FileSystemStructureLink MoveTo(DirectoryLink destination)
        {
            if (destination == null)
                throw new ArgumentNullException(nameof(destination));
            if (destination.FileSystem != FileSystem)
                throw new InvalidOperationException("Can not move between file systems.");

            return MoveCore(FileSystem.Combine(destination.FullName, Name));
        }
        public void Delete()
        {
            FileSystem.Delete(this);
        }
        /// <summary>
        /// True when this directory holds the link at any depth; a link is not its own parent.
        /// </summary>
        public bool IsParentOf(FileSystemStructureLink link)
        {
            return link != null && CollectionHelper.RecursiveAny(link.Parent, x => x.Parent, x => Equals(x));
        }

        private FileSystemStructureLink MoveCore(string newFullName)
        {
            FileSystem.Move(this, newFullName);
            return Type == FileSystemLinkType.Directory ? (FileSystemStructureLink)new DirectoryLink(FileSystem, newFullName) : new FileLink(FileSystem, newFullName);
        }

        public override bool Equals(object obj)
        {
            return obj is FileSystemStructureLink link && link.Type == Type && link.FileSystem == FileSystem && link.FullName == FullName;
        }
        public override int GetHashCode()
        {
            return FullName.GetHashCode() ^ (int)Type;
        }
        public override string ToString()
        {
            return FullName;
        }
    }
}
