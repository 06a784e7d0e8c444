/*
 * Maps the file-system operations onto FluentFTP calls through one FtpClient, which Create
 * connects before the instance is built. Each operation passes the link's FullName straight to the
 * client. Move and Delete choose the directory call or the file call from the link's Type. Dispose
 * releases the client.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FluentFTP;

namespace FenraNix.IO.Ftp
{
    /// <summary>
    /// Files and directories of an FTP server, over one connection that lives until the file
    /// system is disposed. Paths are the server's, separated by '/'.
    /// </summary>
    public class FtpFileSystem : FileSystem
    {
        private readonly FtpClient _client;

        private FtpFileSystem(FtpClient client)
        {
            _client = client;
        }

        /// <summary>
        /// Connects to the host ("name" or "name:port") with the given login.
        /// </summary>
        public static FtpFileSystem Create(string host, string user, string password)
        {
            var port = 0;
            // A colon at index 0, or no colon at all, is not treated as a port separator. For
            // "name:2121" the port is 2121 and the host becomes "name". A suffix that is not a
            // number leaves the host whole and the port at 0, because TryParse sets 0 when it
            // fails.
            var separator = host.LastIndexOf(':');
            if (separator > 0 && int.TryParse(host.Substring(separator + 1), out port))
                host = host.Substring(0, separator);

            var client = new FtpClient(host, user, password, port);
            client.Connect();
            return new FtpFileSystem(client);
        }

        protected internal override IList<FileSystemStructureLink> GetLinks(DirectoryLink directory)
        {
            // Only directory and file entries are kept, so other listing entries, such as links,
            // are dropped.
            return _client.GetListing(directory.FullName)
                .Where(x => x.Type == FtpObjectType.Directory || x.Type == FtpObjectType.File)
                .Select(x => x.Type == FtpObjectType.Directory ? (FileSystemStructureLink)GetDirectory(x.FullName) : GetFile(x.FullName))
                .ToList();
        }
        protected internal override bool FileExists(FileLink file) => _client.FileExists(file.FullName);
        protected internal override bool CanWrite(FileSystemStructureLink link) => true;
        protected internal override void Write(FileLink file, Stream stream, bool overwrite)
        {
            // Missing directories on the way are created, as uploads go to nested folders.
            var status = _client.UploadStream(stream, file.FullName, overwrite ? FtpRemoteExists.Overwrite : FtpRemoteExists.Skip, true);
            // With FtpRemoteExists.Skip an existing file is reported as Skipped, not as an error;
            // throwing here makes a refused write fail with an IOException, as FileMode.CreateNew
            // does in the local file system.
            if (status == FtpStatus.Skipped)
                throw new IOException($"The file '{file.FullName}' already exists.");
        }
        protected internal override void CreateDirectory(DirectoryLink directory) => _client.CreateDirectory(directory.FullName);
        protected internal override void Move(FileSystemStructureLink link, string newPath)
        {
            if (link.Type == FileSystemLinkType.Directory)
                _client.MoveDirectory(link.FullName, newPath);
            else
                _client.MoveFile(link.FullName, newPath);
        }
        protected internal override void Delete(FileSystemStructureLink link)
        {
            if (link.Type == FileSystemLinkType.Directory)
                _client.DeleteDirectory(link.FullName);
            else
                _client.DeleteFile(link.FullName);
        }

        public override void Dispose()
        {
            _client.Dispose();
        }
    }
}
