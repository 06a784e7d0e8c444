using System.IO;

namespace FenraNix.IO
{
    public class FileLink : FileSystemStructureLink
    {
        public override FileSystemLinkType Type => FileSystemLinkType.File;
        public bool Exists => FileSystem.FileExists(this);

        public FileLink(FileSystem fileSystem, string fullName) : base(fileSystem, fullName)
        {
        }

        /// <summary>
        /// Writes the stream from its current position; without overwrite an existing file is an
        /// error.
        /// </summary>
        public void Write(Stream stream, bool overwrite)
        {
            FileSystem.Write(this, stream, overwrite);
        }
    }
}
