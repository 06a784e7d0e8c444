using System.ComponentModel;
using Zalledor.Data.DB.Tables;
using FenraNix.UI.Annotations;

namespace ReklamacjePlugin.Models.Tables
{
    public class TableBatch: TableBase
    {
        public TableBatch(IPartia batchDt) : base(batchDt.ID)
        {
            SerialNumber = batchDt.NumerSeryjny;
            Tid = batchDt?.TID?.ToString();
            SerialNumberLink = string.IsNullOrEmpty(Tid) ? null : "allaren://tid/" + Tid;
            Comodity = batchDt.Towar.Nazwa;
            var comodityTid = batchDt.Towar?.TID?.ToString();
            // The goods link is built the same way from the goods' TID, so goods without one leave
            // the Towar column unlinked.
            ComodityLink = string.IsNullOrEmpty(comodityTid) ? null : "allaren://tid/" + comodityTid;
        }

        /// <summary>
        /// Partia ID
        /// </summary>
        [UIListColumn(35, Hidden = true)]
        [DisplayName("Partia ID")]
        [UIReportColumn("Partie")]
        public override int Id => _id;

        /// <summary>
        /// Numer seryjny partii
        /// </summary>
        [UIListColumn(21)]
        [DisplayName("Numer seryjny")]
        [UILink(LinkProperty = nameof(SerialNumberLink))]
        public string SerialNumber { get; }
        /// <summary>
        /// Both the SerialNumber and Tid columns point to this property, so both cells open the
        /// same batch TID.
        /// </summary>
        public string SerialNumberLink { get; }

        /// <summary>
        /// Tid partii
        /// </summary>
        [UIListColumn(26)]
        [DisplayName("TIDEx")]
        [UILink(LinkProperty = nameof(SerialNumberLink))]
        public string Tid { get; }

        /// <summary>
        /// Nazwa towaru
        /// </summary>
        [UIListColumn(30)]
        [DisplayName("Towar")]
        [UILink(LinkProperty = nameof(ComodityLink))]
        public string Comodity { get; }
        public string ComodityLink { get; }

    }
}
