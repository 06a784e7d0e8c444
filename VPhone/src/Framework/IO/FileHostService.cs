/*
 * Uploads images and other files to an FTP server and returns the HTTP address where the stored
 * file can be read. Image files are decoded and re-encoded as PNG by the Bitmap overload, while
 * other files are sent unchanged. Both paths end in UploadCore, which names files by content and
 * skips the write when the target already exists.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using FenraNix.IO;
using File = System.IO.File;
using VPhone.Framework.Data;
using VPhone.Framework.Extensions;
using VPhone.Framework.Forms;

namespace VPhone.Framework.IO
{
    public class FileHostService
    {
        private readonly FtpServerConnectionInfo _ftpConnectionInfo;

        public FileHostService(FtpServerConnectionInfo ftpConnectionInfo)
        {
            if (ftpConnectionInfo == null)
                throw new ArgumentNullException(nameof(ftpConnectionInfo));
            if (String.IsNullOrEmpty(ftpConnectionInfo.HttpRootPath))
                throw new ArgumentException($"{nameof(ftpConnectionInfo.HttpRootPath)} info is missing.");

            // A private copy keeps later changes to the caller's object from altering where
            // uploads go.
            _ftpConnectionInfo = ftpConnectionInfo.Clone();
        }

        public string Upload(Bitmap image)
        {
            Bitmap original = image;
            image = ImageHelper.ResizeImageIfNeeded(image, 3840, 3840);

            // Disposes only a resized copy; the bitmap passed in stays owned by the caller.
            using (ReferenceEquals(image, original) ? null : image)
            using (MemoryStream stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Png);
                // A fresh stream over the PNG bytes starts at position zero, ready for hashing.
                using (MemoryStream streamToUpload = new MemoryStream(stream.ToArray()))
                    return UploadCore(streamToUpload, "imgs", ".png");
            }
        }

        public string Upload(string fileName)
        {
            var fileExtension = Path.GetExtension(fileName)?.ToLower();

            if (fileExtension?.In(".png", ".jpg", ".jpeg", ".bmp", ".tiff") ?? false)
                using (Bitmap loaded = (Bitmap)Image.FromFile(fileName))
                    return this.Upload(loaded);

            // Non-image files use their lowercase extension without the dot as the directory name,
            // so "report.PDF" goes under "pdf" with the suffix ".pdf".
            using (FileStream stream = File.OpenRead(fileName))
                return UploadCore(stream,
                    Path.GetExtension(fileName).ToLower().TrimStart(new char[] { '.' }),
                    Path.GetExtension(fileName).ToLower());
        }

        private string UploadCore(Stream stream, string directoryKindName, string fileExtension)
        {
            using (FileSystem fileSystem = AllarenFilesManager.CreateFtpFileSystem(_ftpConnectionInfo))
            {
                var hash = HashManager.Hash(HashAlgorithmType.MD5, stream).ToLower().Replace("-", "");
                // Rewinds after hashing so the write below sends the content from its first byte.
                stream.Seek(0, SeekOrigin.Begin);

                var onlyName = $"{hash}-{stream.Length}{fileExtension}";
                // Spreads files over three nested directories named by the first three hash
                // characters, e.g. root/imgs/a/b/3/ab3...-2048.png for a hash starting "ab3" and
                // 2048 bytes of content.
                var relativeFilePath = AllarenDataHelper.JoinWithoutNullOrEmpty("/", _ftpConnectionInfo.RootDirectory.TrimEnd(new[] { '/', '\\' }), directoryKindName, hash[0].ToString(), hash[1].ToString(), hash[2].ToString(), onlyName);
                var retValue = _ftpConnectionInfo.HttpRootPath.TrimEnd(new[] { '/', '\\' }) + "/" + relativeFilePath.TrimStart(new[] { '/', '\\' });

                var file = fileSystem.GetFile(relativeFilePath);
                if (file.Exists)
                    return retValue;

                file.Write(stream, true);

                return retValue;
            }
        }
    }
}
