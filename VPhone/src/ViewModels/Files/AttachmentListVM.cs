/*
 * Builds the attachment dialog's file list and, on confirmation, uploads the selected files to the
 * configured FTP server while collecting Markdown links to them. The constructor turns each path
 * into an item with its size text and a flag for whether it fits the configured limit. Ok runs all
 * uploads in one background action. For each selected item it builds a fresh FileHostService,
 * uploads the file, appends a link line to Links and posts the text gathered so far to the
 * clipboard.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using VPhone.Framework;
using VPhone.Framework.Data;
using VPhone.Framework.IO;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using UserException = FenraNix.UI.UserException;

namespace VPhone.ViewModels.Files
{
    [UIWindowLayout(MinWidth = 640, MinHeight = 480)]
    public class AttachmentListVM
    {
        /// <summary>
        /// Accumulated Markdown, one link per line. It is only ever appended to, so a later Ok call
        /// adds its links after those of an earlier one.
        /// </summary>
        public StringBuilder Links { get; } = new StringBuilder();
        /// <summary>
        /// Extensions in lower case with the leading dot whose links are written as embedded
        /// images. Ok lower-cases the file's extension before the lookup, so "photo.JPG" matches
        /// ".jpg".
        /// </summary>
        private HashSet<string> _imageFormats = new HashSet<string> { ".png", ".jpg", ".jpeg", ".bmp", ".tif", ".tiff", ".gif", ".xcf", ".psd", ".eps", ".ai", ".indd", ".raw", ".cr2", ".nef", ".orf", ".sr2" };

        [UIList(ReadOnly = true, ShowMenu = false)]
        public IList<AttachmentListItemVM> Items { get; } = new List<AttachmentListItemVM>();

        public AttachmentListVM(string[] fileFullNames)
        {
            var settings = ApplicationInfo.ChatAttachmentsSettings;
            // MaxFileSize is scaled by 1024 twice so it can be compared in bytes with
            // FileInfo.Length; for example, 5 becomes 5,242,880.
            var maxSize = settings.MaxFileSize * 1024 * 1024;

            foreach (var fileFullName in fileFullNames)
            {
                // FileInfo.Length throws if the path does not exist or names a directory, and that
                // aborts building the whole list.
                var s = new System.IO.FileInfo(fileFullName).Length;
                bool withinMaxSize = s <= maxSize;
                string sizeAsString = SizeHelper.GetSizeAsString(s);

                Items.Add(new AttachmentListItemVM(withinMaxSize, fileFullName, sizeAsString));
            }

        }

        [DisplayName("Ok")]
        public IUICommandResult Ok()
        {
            // If the provider or Upload throws, the loop ends there. Links for files uploaded
            // before that point stay in Links and have already been posted to the clipboard.
            return UIBackgroundAction.Create("Przesyłanie załączników", () =>
            {
                foreach (var item in Items.Where(x => x.IsSelected))
                {
                    string fileFullName = item.FileFullName;
                    // A new FileHostService is built for every file, so the settings are re-read
                    // each time, and a missing configuration throws before the first upload.
                    var url = GetFileHostServiceProvider().Upload(fileFullName);

                    var fileName = System.IO.Path.GetFileName(fileFullName);

                    // Example: "a.png" uploaded to U gives "[![a.png](U)](U)", a picture that
                    // links to itself; "a.txt" gives "[a.txt](U)".
                    var str = _imageFormats.Contains(System.IO.Path.GetExtension(fileName)?.ToLower()) ? $"[![{fileName}]({url})]({url})" : $"[{fileName}]({url})";
                    // The newline goes before every link except the first, so the text never
                    // starts with an empty line.
                    if (Links.Length > 0)
                        Links.AppendLine();
                    Links.Append(str);

                    // The text is copied into a local so the posted delegate sets exactly the
                    // links gathered so far, not whatever the builder holds when it runs. The
                    // clipboard call goes through UIManager.Post instead of being made on the
                    // background thread.
                    var text = Links.ToString();
                    UIManager.Post(null, () => Clipboard.SetText(text));
                }
            });
        }

        [DisplayName("Anuluj")]
        public void Cancel()
        {

        }

        /// <summary>
        /// Fabryka obiektów przeznaczonych do przesyłania załączników na serwer FTP.
        /// </summary>
        /// <exception cref="UserException">W przypadku gdy nie udało się 
        /// pobrać informacji na temat serwera FTP.</exception>
        private FileHostService GetFileHostServiceProvider()
        {
            // Connection data is loaded only when a sequence number is set and an HTTP domain is
            // configured. The returned service's root joins the stored root, minus trailing
            // slashes, to the attachment directory, minus leading slashes, so "/files/" and
            // "/chat" give "/files/chat".
            var attachmentSettings = ApplicationInfo.ChatAttachmentsSettings;
            FtpServerConnectionInfo ftpServerConnectionInfo = null;
            if (attachmentSettings.sequenceNumber != null && !string.IsNullOrEmpty(attachmentSettings.chatAttachmentDomain))
                ftpServerConnectionInfo =
                    FtpServerConnectionInfo.Load(attachmentSettings.sequenceNumber.Value, null);

            if (ftpServerConnectionInfo == null)
            {
                throw new UserException("Nie skonfigurowano parametrów przechowywania załączników.");
            }

            //wyjściowa ścieżka, w której chciałbym zapisywać pliki na serwerze FTP.
            ftpServerConnectionInfo.RootDirectory = VPhone.Framework.AllarenDataHelper.JoinWithoutNullOrEmpty("/", ftpServerConnectionInfo.RootDirectory?.TrimEnd('/', '\\'), attachmentSettings.chatAttachmentDirectory?.TrimStart('/', '\\'));

            //adres HTTP, pod którym pliki z serwera FTP są dostępne.
            ftpServerConnectionInfo.HttpRootPath = attachmentSettings.chatAttachmentDomain;

            //Obiekt, który pozwoli nam na przesyłanie plików na serwer FTP.
            return new FileHostService(ftpServerConnectionInfo);
        }

        /// <summary>
        /// Fixed display text, independent of the list contents.
        /// </summary>
        public override string ToString()
        {
            return "Dodaj załącznik";
        }
    }
}
