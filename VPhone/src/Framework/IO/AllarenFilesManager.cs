/*
 * Builds file system objects for the local disk and for FTP servers. Each FTP overload ends in the
 * one taking connection info, which alone calls FtpFileSystem.Create, so address and login
 * handling live in one place.
 */
using System;
using FluentFTP;
using FenraNix.IO;
using FenraNix.IO.Ftp;

namespace VPhone.Framework.IO
{
    public static class AllarenFilesManager
    {
        public static FileSystem LocalFileSystem => FileSystem.Local;

        public static FileSystem CreateFtpFileSystem(string address, string user, string password)
        {
            return CreateFtpFileSystem(new FtpServerConnectionInfo(address, user, password));
        }
        /// <summary>
        /// A null user id loads the server's configuration for no particular user, shown as
        /// "default" in the error message.
        /// </summary>
        public static FileSystem CreateFtpFileSystem(int ftpServerId, int? allarenUserId = null)
        {
            var connectionInfo = FtpServerConnectionInfo.Load(ftpServerId, allarenUserId);
            // A null from Load is reported as an argument error naming both ids, not passed on as
            // null.
            if (connectionInfo == null)
                throw new ArgumentException($"Configuration with host id={ftpServerId} and user id={allarenUserId?.ToString() ?? "default"} not found.");

            return CreateFtpFileSystem(connectionInfo);
        }
        public static FileSystem CreateFtpFileSystem(FtpServerConnectionInfo connectionInfo)
        {
            if (connectionInfo == null)
                throw new ArgumentNullException(nameof(connectionInfo));

            // The port is passed on unless the stored address carries its own; the root directory
            // is not used here, callers put it in their paths.
            return FtpFileSystem.Create(connectionInfo.Host.Contains(":") ? connectionInfo.Host : connectionInfo.FullAddress, connectionInfo.UserName, connectionInfo.Password);
        }
    }
}
