using Zalledor.Data.DB.Tables;
using System.ComponentModel;
using System.Linq;
using FenraNix.UI.Annotations;

namespace ReklamacjePlugin.Models.Tables
{
    /// <summary>
    /// Dokument Magazynowy lub Hnadlowy
    /// </summary>
    public class TableDocumentElement : TableBase
    {
        /// <summary>
        /// Partia tranzakcji
        /// </summary>
        private readonly TableBatch _batch;

        /// <summary>
        /// Partia do której odsyła tranzakcja
        /// </summary>
        private readonly TableBatch _referencedBatch;

        /// <summary>
        /// Partia ostatniego przesunięcia
        /// </summary>
        private readonly TableBatch _moveBatch;

        /// <summary>
        /// Pierwsza dostępna partia
        /// </summary>
        private readonly TableBatch _firstAvaliableBatch;

        /// <summary>
        /// Pobranie partii do której odsyła tranzakcja
        /// </summary>
        /// <returns></returns>
        protected virtual TableBatch GetRefBatch(ITranselem docElem)
        {
            // Only the first linked entry is used. An entry without an assigned batch has no
            // referenced batch.
            var refBatch = docElem?.TranselemyDlaSkojlog?.FirstOrDefault()?.Partia?.PartiaRef;
            return refBatch != null ? new TableBatch(refBatch) : null;
        }

        /// <summary>
        /// Pobranie partii ostatniego przesunięcia (FIFO)
        /// </summary>
        /// <returns></returns>
        protected virtual TableBatch GetMoveBatch(ITranselem docElem)
        {
            // The first FIFO move that has a PartiaWZ wins, so the order of the collection decides
            // the result.
            var moveBatch = docElem?.RuchyFifoDlaPozycjaDokumentu?.FirstOrDefault(x => x?.PartiaWZ != null)?.PartiaWZ;
            return moveBatch != null ? new TableBatch(moveBatch) : null;
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="docElem">Transfer</param>
        public TableDocumentElement(ITranselem docElem) : base(docElem.ID)
        {
            Name = docElem.Nazwa;
            FullDocName = docElem?.Dokument?.PelnyNumer;
            var docTid = docElem?.Dokument?.TID.ToString();
            // No link is made when the document or its TID is missing.
            FullDocNameLink = string.IsNullOrEmpty(docTid) ? null : "allaren://tid/" + docTid;
            _batch = docElem?.Partia != null ? new TableBatch(docElem.Partia) : null;
            // These virtual calls run inside the base constructor, so overrides execute before any
            // derived constructor body.
            _referencedBatch = GetRefBatch(docElem);
            _moveBatch = GetMoveBatch(docElem);
            // Priority is the own batch, then the referenced batch, then the move batch. A batch
            // with a blank serial number is skipped, and the result is null when none has a
            // serial.
            _firstAvaliableBatch = new[] { _batch, _referencedBatch, _moveBatch }.FirstOrDefault(batch => !string.IsNullOrWhiteSpace(batch?.SerialNumber));
        }

        /// <summary>
        /// Nazwa Dokumentu
        /// </summary>
        [UIListColumn(43)]
        [DisplayName("Nazwa Dokumentu")]
        public string Name { get; }

        /// <summary>
        /// Pełny numer dokumentu
        /// </summary>
        [UIListColumn(47)]
        [DisplayName("Numer Dokumentu")]
        [UILink(LinkProperty = nameof(FullDocNameLink))]
        public string FullDocName { get; }
        public string FullDocNameLink { get; }

        /// <summary>
        /// Id pozycji tranzakcji
        /// </summary>
        [UIListColumn(53, Hidden = true)]
        [DisplayName("Pozycja dokumentu ID")]
        [UIReportColumn("Pozycje")]
        public override int Id => _id;

        /// <summary>
        /// Numer seryjny partii tranzakcji
        /// </summary>
        [UIListColumn(57)]
        [DisplayName("Numer seryjny partii")]
        [UILink(LinkProperty = nameof(SerialNumberLink))]
        public string SerialNumber => _batch?.SerialNumber;
        public string SerialNumberLink => _batch?.SerialNumberLink;

        /// <summary>
        /// Id partii tranzakcji
        /// </summary>
        [UIListColumn(62, Hidden = true)]
        [DisplayName("Partia ID")]
        [UIReportColumn("Partie")]
        public int? BatchId => _batch?.Id;

        /// <summary>
        /// Numer seryjny referowanej partii
        /// </summary>
        [UIListColumn(68)]
        [DisplayName("Numer seryjny partii referowanej")]
        [UILink(LinkProperty = nameof(ReferedBatchSerialNumberLink))]
        public string ReferedBatchSerialNumber => _referencedBatch?.SerialNumber;
        public string ReferedBatchSerialNumberLink => _referencedBatch?.SerialNumberLink;

        /// <summary>
        /// Id referowanej partii
        /// </summary>
        [UIListColumn(73, Hidden = true)]
        [DisplayName("Partia referowana ID")]
        [UIReportColumn("Partie")]
        public int? ReferedBatchId => _referencedBatch?.Id;

        /// <summary>
        /// Numer seryjny partii ostatniego przesunięcia
        /// </summary>
        [UIListColumn(79)]
        [DisplayName("Numer seryjny partii ruchu")]
        [UILink(LinkProperty = nameof(MoveBatchSerialNumberLink))]
        public string MoveBatchSerialNumber => _moveBatch?.SerialNumber;
        public string MoveBatchSerialNumberLink => _moveBatch?.SerialNumberLink;

        /// <summary>
        /// Id partii ostatniego przesunięcia
        /// </summary>
        [UIListColumn(84, Hidden = true)]
        [DisplayName("Partia ruchu ID")]
        [UIReportColumn("Partie")]
        public int? MoveBatchId => _moveBatch?.Id;

        /// <summary>
        /// Numer seryjny pierwszej avaliable partii
        /// </summary>
        [UIListColumn(90)]
        [DisplayName("Pierwszy dostępny numer seryjny")]
        [UILink(LinkProperty = nameof(FirstAvaliableSerialNumberLink))]
        public string FirstAvaliableSerialNumber => _firstAvaliableBatch?.SerialNumber;
        public string FirstAvaliableSerialNumberLink => _firstAvaliableBatch?.SerialNumberLink;

        /// <summary>
        /// Id pierwszej dostępnej partii
        /// </summary>
        [UIListColumn(95, Hidden = true)]
        [DisplayName("Pierwsza dostępna partia ID")]
        [UIReportColumn("Partie")]
        public int? FirstAvaliableBatchId => _firstAvaliableBatch?.Id;
    }
}
