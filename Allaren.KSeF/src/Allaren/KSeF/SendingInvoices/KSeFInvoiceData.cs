using System;

namespace Allaren.KSeF.SendingInvoices
{
    /// <summary>
    /// Zawiera informacje otrzymane od serwera KSeF o przetworzonej fakturze podczas sprawdzania jej statusu.
    /// </summary>
    public class KSeFInvoiceData: IKSeFInvoiceData
    {
        /// <summary>
        /// The setters are internal, so callers can read these values but only the library sets
        /// them.
        /// </summary>
        private bool _isCompleted;
        /// <summary>
        /// Zwraca informację czy faktura została przetworzona i nadano jej numer KSeF.
        /// </summary>
        public bool IsCompleted { get => _isCompleted; internal set => _isCompleted = value; }

        /// <summary>
        /// Stays null until the invoice is processed, so test IsCompleted before using it.
        /// </summary>
        private string _numerKSeF;
        /// <summary>
        /// Zwraca string zawierający numer KSeF. Null jeśli metoda <see cref="IsCompleted"/> zwraca false.
        /// </summary>
        public string NumerKSeF { get => _numerKSeF; internal set => _numerKSeF = value; }

        /// <summary>
        /// Nullable so that a missing time stays distinct from a default date.
        /// </summary>
        private DateTime? _acquisitionTime;
        /// <summary>
        /// Zwraca date wraz z czasem otrzymania faktury przez system KSeF. Null jeśli metoda <see cref="IsCompleted"/> zwraca false.
        /// </summary>
        public DateTime? AcquisitionTime { get => _acquisitionTime; internal set => _acquisitionTime = value; }

        
    }
}
