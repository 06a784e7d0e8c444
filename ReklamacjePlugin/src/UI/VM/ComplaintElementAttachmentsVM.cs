/*
 * Backs the attachment list of a complaint element. The constructor stores the element and loads
 * its attachments, and the add and remove commands call the attachment controller before reloading
 * the list. The owner key sent with new files is built lazily from the element ID and cached, so
 * it needs a saved element with a nonzero ID. Opening an attachment fetches its Base64 content,
 * writes it to the temp folder and hands it to the shell.
 */
using Zalledor.Data.DT;
using Zalledor.Logic;
using Zalledor.Logic.DTO;
using Zalledor.Logic.DTO.Media;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Zalledor.Logic.Controllers.Media;
using Zalledor.UI;
using ReklamacjePlugin.Helpers;
using ReklamacjePlugin.Models.Tables;
using FenraNix.UI.Annotations;
using Allaren.Localization;

namespace ReklamacjePlugin.UI.VM
{
    /// <summary>
    /// Widok załącznków pozycji reklmacji
    /// </summary>
    public class ComplaintElementAttachmentsVM
    {
        /// <summary>
        /// Controller załączników
        /// </summary>
        private readonly ICZalaczniki _attachmentController = ControllerService.GetController<ICZalaczniki>();

        /// <summary>
        /// Właściciel załączników
        /// </summary>
        private TIDDTO _attachmentOwner;

        /// <summary>
        /// Dokument pozycji reklamacji
        /// </summary>
        public DTPlanZlecenia ComplaintElementDt { get; protected set; }

        /// <summary>
        /// Lista załączników
        /// </summary>
        [DisplayName("Załączniki")]
        [UIList(SelectMode = UIListSelectMode.Single, EnterCommand = nameof(EnterAttachment),       
            FocusedItemProperty = nameof(FocusedAttachment), ShowMenu = true, ShowFind = true,  
            AddCommand = nameof(AddAttachment), DeleteCommand = nameof(RemoveAttachment))]
        public IList<TableAttachment> Attachments { get; private set; } = new List<TableAttachment>();

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="complaintElementDt"></param>
        public ComplaintElementAttachmentsVM(DTPlanZlecenia complaintElementDt)
        {
            ComplaintElementDt = complaintElementDt;
            // Loading here fills the list at once; for an unsaved element (ID 0),
            // RefreshAttachments returns early and the list stays empty.
            RefreshAttachments();
        }

        /// <summary>
        /// Module grid focused item
        /// </summary>
        public TableAttachment FocusedAttachment { get; set; }

        /// <summary>
        /// Pobranie właściciela załączników
        /// </summary>
        /// <returns></returns>
        private TIDDTO GetAttachmentOwner()
        {
            // The owner is built once and then reused, so later changes to ComplaintElementDt do
            // not replace it.
            if (_attachmentOwner == null && ComplaintElementDt != null && ComplaintElementDt.ID != 0)
                _attachmentOwner = new TIDDTO { DataType = TypDanychRekordu.PozycjaReklamacji, ID = ComplaintElementDt.ID };

            // Throws only when no owner could be built, that is, when ComplaintElementDt is null or has no ID yet.
            return _attachmentOwner ?? throw new Exception(AllarenLocalizerExtensions._TX("Pozycja nie ma jeszcze ID! Zapisz pozycje."));
        }

        /// <summary>
        /// Otwarcie załącznika
        /// </summary>
        [UICommand(nameof(Attachments), UICommandSection.Top, 49)]
        [DisplayName("Otwórz")]
        [UIIcon(typeof(AllarenIcons), nameof(AllarenIcons.Document))]
        public void EnterAttachment()
        {
            if(FocusedAttachment == null)
                return;

            var content = _attachmentController.Zawartosc(FocusedAttachment.Id);
            // The controller returns the content as Base64 text, so it is decoded to raw bytes
            // before it is written.
            var bytes = Convert.FromBase64String(content);
            // Path.GetFileName drops any folder part of the stored name so the file lands directly
            // in the temp folder; WriteAllBytes overwrites an existing file with the same name.
            string tempPath = Path.Combine(Path.GetTempPath(), Path.GetFileName(FocusedAttachment.FileName));
            File.WriteAllBytes(tempPath, bytes);
            Process fileopener = new Process();
            // UseShellExecute lets the OS open the file with the program registered for its
            // extension.
            fileopener.StartInfo = new ProcessStartInfo(tempPath)
            {
                UseShellExecute = true,
            };
            fileopener.Start();
            // Dispose releases only the Process object; the opened program keeps running.
            fileopener.Dispose();
        }
        
        /// <summary>
        /// Dodanie załównika
        /// </summary>
        [UICommand(nameof(Attachments), UICommandSection.Top, 65)]
        [DisplayName("Dodaj załącznik")]
        [UIIcon(typeof(AllarenIcons), nameof(AllarenIcons.Plus))]
        public void AddAttachment()
        {
            var ofd = new OpenFileDialog { Multiselect = false };

            if (ofd.ShowDialog() != DialogResult.OK)
                return;

            // The whole file is read into memory and Base64-encoded, the same text form that
            // EnterAttachment decodes.
            byte[] bytes = File.ReadAllBytes(ofd.FileName);
            string content = Convert.ToBase64String(bytes);
            // SafeFileName holds the name without its folder. GetAttachmentOwner throws inside the
            // initializer for an unsaved element, so DodajPlik is never called in that case.
            _attachmentController.DodajPlik(new ZalacznikPlikNowyDTO
            {
                Nazwa = ofd.SafeFileName,
                Wlasciciel = GetAttachmentOwner(),
                Zawartosc = content
            });
            // Reloading swaps in a new Attachments list, so the added file appears.
            RefreshAttachments();
        }
        
        /// <summary>
        /// Usunięcie załącznika
        /// </summary>
        [UICommand(nameof(Attachments), UICommandSection.Top, 86)]
        [DisplayName("Usuń")]
        [UIIcon(typeof(AllarenIcons), nameof(AllarenIcons.Minus))]
        public void RemoveAttachment()
        {
            if (FocusedAttachment == null)
                return;

            // Deletion uses the attachment ID carried in the focused row, and the list is reloaded
            // afterwards.
            _attachmentController.Usun(FocusedAttachment.Id);
            RefreshAttachments();
        }

        /// <summary>
        /// Odświeżenie załączników
        /// </summary>
        [UICommand(nameof(Attachments), UICommandSection.Top, 97)]
        [DisplayName("Odśwież")]
        [UIIcon(typeof(AllarenIcons), nameof(AllarenIcons.Refresh))]
        public void RefreshAttachments()
        {
            // Returning early keeps GetAttachmentOwner from throwing while no saved complaint element is
            // set.
            if (ComplaintElementDt == null || ComplaintElementDt.ID == 0)
                return;

            var attachmentOwner = GetAttachmentOwner();
            // Each DTO from the helper becomes a TableAttachment row; the list object itself is
            // replaced, not updated in place.
            Attachments = ComplaintPositionHelper.GetComplaintElementAttachments(attachmentOwner.ID).Select(x => new TableAttachment(x)).ToList();
        }
    }
}
