/*
 * Shows the common folder and file dialogs, builds temporary file names, opens Explorer on a file,
 * and copies files from a URL or up to an FTP address. The public static m_lastDirectory is shared
 * by all dialogs: it starts at the application's startup folder, seeds the initial folder whenever
 * the caller gives none, and is moved to the chosen folder after each confirmed dialog. Each
 * Select method hands back its choice through the ref parameter and returns true only on OK; on
 * cancel the ref value is left as it was. Download and upload both copy data in blocks of 4096
 * bytes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;

namespace FenraNix.UI.WinForms.Utils
{
    internal static class FileManager
    {
        public static string m_lastDirectory = Application.StartupPath;

        [SecurityCritical]
        public static string GetTempFileName(string extension)
        {
            // Null, empty and whitespace-only extensions throw an ArgumentException.
            if (string.IsNullOrWhiteSpace(extension))
                throw new ArgumentException();

            // A bare extension gets its dot, so "txt" and ".txt" give the same result.
            if (!extension.StartsWith("."))
                extension = "." + extension;

            var tempDirectory = Path.GetTempPath();
            // Write permission on the temp folder is demanded before a name is returned; only the
            // name is built and no file is created.
            new FileIOPermission(FileIOPermissionAccess.Write, tempDirectory).Demand();
            // Example: extension "txt" gives the temp folder joined with "tmp", a new GUID and
            // ".txt", so names do not clash between calls.
            return Path.Combine(tempDirectory, $"{"tmp"}{Guid.NewGuid()}{extension}");
        }
        public static void OpenExplorer(string selectedFile)
        {
            // The path is quoted so that folders with spaces still select the right file.
            Process.Start(new ProcessStartInfo { FileName = "explorer.exe", Arguments = $"/e, /select, \"{selectedFile}\"" });
        }

        public static bool SelectDirectory(ref string directory, string description)
        {
            var dlg = new FolderBrowserDialog();
            dlg.Description = description;
            // A null directory opens at the last folder used by any dialog.
            dlg.SelectedPath = directory ?? m_lastDirectory;
            var result = dlg.ShowDialog() == DialogResult.OK;
            if (result)
            {
                directory = dlg.SelectedPath;
                m_lastDirectory = directory;
            }
            return result;
        }
        public static bool SelectFile(ref string file, string filter, string initialDirectory, string title)
        {
            var dlg = new OpenFileDialog();
            dlg.Title = title;
            dlg.CheckFileExists = true;
            dlg.CheckPathExists = true;
            dlg.Filter = filter;
            dlg.Multiselect = false;
            dlg.InitialDirectory = initialDirectory ?? m_lastDirectory;
            // Starts with the caller's current file so an existing choice is shown.
            dlg.FileName = file;
            var result = dlg.ShowDialog() == DialogResult.OK;
            if (result)
            {
                file = dlg.FileName;
                m_lastDirectory = Path.GetDirectoryName(file);
            }
            return result;
        }
        public static bool SelectFiles(ref string[] file, string filter, string initialDirectory, string title)
        {
            var dlg = new OpenFileDialog();
            dlg.Title = title;
            dlg.CheckFileExists = true;
            dlg.CheckPathExists = true;
            dlg.Filter = filter;
            dlg.Multiselect = true;
            dlg.InitialDirectory = initialDirectory ?? m_lastDirectory;
            var result = dlg.ShowDialog() == DialogResult.OK;
            if (result)
            {
                file = dlg.FileNames;
                // Multiple files always come from one folder, so the first file's folder is
                // stored.
                m_lastDirectory = Path.GetDirectoryName(dlg.FileNames[0]);
            }
            return result;
        }
        public static bool SelectNewFile(ref string file, string filter, string title)
        {
            var dlg = new SaveFileDialog();
            dlg.Title = title;
            dlg.Filter = filter;
            // Example: file "C:\data\report.csv" opens in "C:\data" with "report.csv" pre-filled;
            // an empty file opens at the last folder used.
            dlg.InitialDirectory = !string.IsNullOrEmpty(file) ? Path.GetDirectoryName(file) : m_lastDirectory;
            dlg.FileName = Path.GetFileName(file);
            var result = dlg.ShowDialog() == DialogResult.OK;
            if (result)
            {
                file = dlg.FileName;
                m_lastDirectory = Path.GetDirectoryName(file);
            }
            return result;
        }

        #region Web

        public static string CorrectAddressForUri(string add)
        {
            return add.Replace(@"\", "/");
        }
        public static void DownloadFile(string fileSourceLocation, string fileDestonationLocation)
        {
            using (var client = new WebClient())
            {
                client.Headers["User-Agent"] = "Mozilla/4.0 (Compatible; Windows NT 5.1; MSIE 6.0) (compatible; MSIE 6.0; Windows NT 5.1; .NET CLR 1.1.4322; .NET CLR 2.0.50727)";

                try
                {
                    using (var stmBlobWebFile = client.OpenRead(CorrectAddressForUri(fileSourceLocation)))
                    {
                        try { Convert.ToInt64(client.ResponseHeaders["Content-Length"]); }
                        catch { }// ignored

                        var data = new byte[4096];
                        var currentPosition = 0;
                        var bytesRead = 0;

                        // File.Create overwrites an existing destination file.
                        using (var localFile = File.Create(fileDestonationLocation))
                        {
                            // Each pass writes exactly the bytes read; the final read returns 0,
                            // writes nothing and ends the loop.
                            do
                            {
                                bytesRead = stmBlobWebFile.Read(data, 0, 4096);
                                localFile.Write(data, 0, bytesRead);
                                currentPosition += bytesRead;
                            } while (bytesRead != 0);
                        }
                    }
                }
                catch (WebException)
                {
                    throw;
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }
        public static void UpladFile(string fileLocation, string ftpAddres, string ftpUser, string ftpPassword)
        {
            // The cast throws InvalidCastException when the address is not an ftp URI, because
            // other schemes create other request types.
            FtpWebRequest ftpWebRequest = (FtpWebRequest)WebRequest.Create(CorrectAddressForUri(ftpAddres));

            ftpWebRequest.Method = WebRequestMethods.Ftp.UploadFile;

            ftpWebRequest.Credentials = new NetworkCredential(ftpUser, ftpPassword);
            // Data is written straight into the FTP request stream with the given credentials; the
            // upload goes out as the stream is written and closed.
            using (Stream objFTPRequestStream = ftpWebRequest.GetRequestStream())
            {
                var data = new byte[4096];
                var currentPosition = 0;
                var bytesRead = 0;
                using (var localFile = File.OpenRead(fileLocation))
                {
                    do
                    {
                        bytesRead = localFile.Read(data, 0, 4096);
                        objFTPRequestStream.Write(data, 0, bytesRead);
                        currentPosition += bytesRead;
                    } while (bytesRead != 0);
                }
            }
        }
        #endregion
    }
}
