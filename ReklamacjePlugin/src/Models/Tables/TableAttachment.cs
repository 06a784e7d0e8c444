/*
 * Turns an attachment DTO into a read-only list row: the ID goes to the base, the file name is
 * copied, and the extension is derived from the name once at construction.
 */
using System.ComponentModel;
using System.IO;
using Zalledor.Logic.DTO.Media;
using FenraNix.UI.Annotations;

namespace ReklamacjePlugin.Models.Tables
{
    public sealed class TableAttachment: TableBase
    {
        public TableAttachment(ZalacznikDTO attachment):base(attachment.ID)
        {
            FileName = attachment.Nazwa;
            // Path.GetExtension keeps only the last dotted part with its dot, so "archive.tar.gz"
            // shows ".gz".
            Ext = Path.GetExtension(FileName);
        }

        /// <summary>
        /// Id załącznika
        /// </summary>
        [UIListColumn(16, Hidden = true)]
        [DisplayName("Załącznik ID")]
        public override int  Id => _id;

        /// <summary>
        /// Nazwa pliku załącznika
        /// </summary>
        [UIListColumn(true, 19)]
        [DisplayName("Nazwa pliku")]
        public string FileName { get; }

        /// <summary>
        /// Rozszerzenie załącznika
        /// </summary>
        [UIListColumn(22)]
        [DisplayName("Rozszerzenie")]
        public string Ext { get; }
    }
}
