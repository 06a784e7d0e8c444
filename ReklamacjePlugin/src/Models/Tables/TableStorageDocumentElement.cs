using Zalledor.Data.DB.Tables;
using System.ComponentModel;
using System.Linq;
using FenraNix.UI.Annotations;

namespace ReklamacjePlugin.Models.Tables
{
    /// <summary>
    /// Dokument Magazynowy
    /// </summary>
    public sealed class TableStorageDocumentElement : TableDocumentElement
    {
        /// <summary>
        /// Przesłanianie metody pobierania partii referowanej - dla dokumentów magazynowych jest określona jako PartiaRef tranzakcji,
        /// a nie odsyłacz do tranzakcji.
        /// </summary>
        /// <returns></returns>
        protected sealed override TableBatch GetRefBatch(ITranselem docElem)
        {
            // For storage documents the referenced batch is the PartiaRef of the item's own batch.
            // Items without an assigned batch have no referenced batch.
            var refBatch = docElem?.Partia?.PartiaRef;
            return refBatch != null ? new TableBatch(refBatch) : null;
        }

        /// <summary>
        /// Przesłanianie metody pobierania ruchów z partii - dla dokumentów magazynowych najważniejsze są ruchy z partii (w dokumentach
        /// handlowych zawsze jest pierwszy zwrócony).
        /// </summary>
        /// <returns></returns>
        protected sealed override TableBatch GetMoveBatch(ITranselem docElem)
        {
            // Takes the PartiaPZ of the first used move, not the PartiaWZ that the base class
            // uses.
            var moveBatch = docElem?.RuchyFifoDlaPozycjaDokumentu?.FirstOrDefault(x => x?.WykorzystanyRuch?.PartiaPZ != null)?.WykorzystanyRuch?.PartiaPZ;
            return moveBatch != null ? new TableBatch(moveBatch) : null;
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="docElem">Tranzakcja</param>
        public TableStorageDocumentElement(ITranselem docElem) : base(docElem)
        {
            var commercialDoc = docElem?.Skojlog;
            FullCommercialDocName = commercialDoc?.Dokument?.PelnyNumer;
            var commercialDocTid = commercialDoc?.Dokument?.TID.ToString();
            // No link is made when the associated document or its TID is missing.
            FullCommercialDocNameLink = string.IsNullOrEmpty(commercialDocTid) ? null : "allaren://tid/" + commercialDocTid;
        }
        
        /// <summary>
        /// Pełny numer powiązanego dokumentu handlowego
        /// </summary>
        [UIListColumn(33)]
        [DisplayName("Skojarzony dokument handlowy")]
        [UILink(LinkProperty = nameof(FullCommercialDocNameLink))]
        public string FullCommercialDocName { get; }
        public string FullCommercialDocNameLink { get; }

    }
}
