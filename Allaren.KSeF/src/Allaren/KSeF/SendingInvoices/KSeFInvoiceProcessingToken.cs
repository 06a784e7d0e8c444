using System;
using Allaren.KSeF.Authorization;
using Allaren.KSeF.Library;
using static Allaren.KSeF.Library.Implementation.KSeFServicesImplementation;

namespace Allaren.KSeF.SendingInvoices
{
    /// <summary>
    /// Obiekt ten powstaje po otrzymaniu metody Terminate w przypadku otwarcia sesji trybem INTERACTIVE, która zawiera w sobie informację o dokumentach Faktur z którymi użytkownik pracuje po zamknięciu sesji
    /// </summary>
    [Serializable]
    public class KSeFInvoiceProcessingToken
    {
        /// <summary>
        /// Konstruktor domyślny obiektu <see cref="KSeFInvoiceProcessingToken"/>
        /// </summary>
        public KSeFInvoiceProcessingToken() { }
        /// <summary>
        /// Numer sesji przekazany z serwera KSeF, identyfuikujący daną sesję
        /// </summary>
        public string SessionReferenceNumber { get; set; }

        /// <summary>
        /// Numer faktury przekazany z serwera KSeF, na podstawie, którego można pobrać status faktury lub jej UPO
        /// </summary>
        public string ReferenceNumber { get; set; }

        /// <summary>
        /// Data i czas wysłania pliku z fakturą na serwer KSeF
        /// </summary>
        public DateTime SendTime { get; set; }

        /// <summary>
        /// Token z serwera KSeF, na podstawie którego działa bezpieczeństwo przesyłanych danych
        /// </summary>
        public string SessionToken { get; set; }

        /// <summary>
        /// Tryb pracy sandboxa KSeF do, którego należy się podłączyć
        /// </summary>
        public KSeFInterfaceEnvironmentType EnvironmentType { get; set; }

        /// <summary>
        /// Pobiera token sesji zawierający token <see cref="SessionToken"/> z serwera, referencję <see cref="SessionReferenceNumber"/> do sesji interaktywnej w KSeF oraz typ środowiska <see cref="EnvironmentType"/>
        /// </summary>
        /// <returns></returns>
        public KSeFInteractiveSessionToken GetSessionToken()
        {
            // Builds the token from the stored EnvironmentType, SessionToken and
            // SessionReferenceNumber. A serialized processing token can later be turned back into
            // a session token this way, so changing these properties affects that rebuilt token.
            return new KSeFInteractiveSessionTokenInternal(EnvironmentType, SessionToken, SessionReferenceNumber);
        }
    }
}
