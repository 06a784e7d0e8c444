using System;
using System.Linq;
using Zalledor.Internal;
using Zalledor.Licensing;

namespace Zalledor.License
{
    /// <summary>
    /// The program's licence: the stored licence of the main product, taken only when it carries
    /// the vendor's valid signature (see <see cref="AllarenLicenseHelper"/>). Without one the
    /// program runs unlicensed: IsValid is false and every feature (Has*) is off. Read from the
    /// database on first use and again by LoadFromDatabase.
    /// </summary>
    public class AllarenLicenseInfo : IAllarenLicenseInfo
    {
        private readonly object m_lock = new object();
        private bool m_loaded;
        private AllarenLicenseData m_data;

        /// <summary>
        /// A signed licence is in force until its end date.
        /// </summary>
        public bool IsValid => Data != null && Data.ValidUntil >= DateTime.Today;
        public DateTime LicenseUntil => Data?.ValidUntil ?? DateTime.MinValue;
        /// <summary>
        /// The end of technical support (updates).
        /// </summary>
        public DateTime LicenseWarrantyUntil => Data?.UpdateUntil ?? DateTime.MinValue;
        public LicenseType VersionType => Data?.VersionType ?? LicenseType.Standard;

        public int AppLicencesCount => ElementQuantity("App");
        public int AppReaderLicencesCount => ElementQuantity("AppReader");

        private AllarenLicenseData Data
        {
            get
            {
                lock (m_lock)
                {
                    if (!m_loaded)
                        LoadFromDatabase();
                    return m_data;
                }
            }
        }

        public void LoadFromDatabase()
        {
            lock (m_lock)
            {
                m_data = AllarenLicenseManager.GetVerifiedLicense(AllarenLicenseHelper.MainProductId)?.License.Data;
                m_loaded = true;
            }
        }

        /// <summary>
        /// The element is licensed: the licence is valid and the element active, and not past its
        /// own end date.
        /// </summary>
        public bool HasElement(string elementId)
        {
            var element = GetElement(elementId);
            return element != null && element.Active && (element.ValidUntil == null || element.ValidUntil >= DateTime.Today);
        }

        public int ElementQuantity(string elementId) => HasElement(elementId) ? GetElement(elementId).Quantity ?? 0 : 0;
        public int ElementQuantityUsed(string elementId) => AllarenLicenseManager.ElementQuantityUsed(AllarenLicenseHelper.MainProductId, elementId) ?? 0;

        private AllarenLicenseDataElementModel GetElement(string elementId) =>
            IsValid ? Data.Elements?.FirstOrDefault(x => x.ElementId == elementId) : null;

        public bool HasCRM() => HasElement("CRM");
        public bool HasCzasozliczarka() => HasElement("Czasozliczarka");
        public bool HasDokumenty() => HasElement("Dokumenty");
        public bool HasEAllarenAPI() => HasElement("EAllarenAPI");
        public bool HasExportyZProgramu() => HasElement("ExportyZProgramu");
        public bool HasExportyZProgramuPodstowawe() => HasElement("ExportyZProgramuPodstowawe");
        public bool HasKH() => HasElement("KH");
        public bool HasKlienci() => HasElement("Klienci");
        public bool HasLudzieKlienta() => HasElement("LudzieKlienta");
        public bool HasMWS() => HasElement("MWS");
        public bool HasMagazyn() => HasElement("Magazyn");
        public bool HasObiekty() => HasElement("Obiekty");
        public bool HasPlatnosci() => HasElement("Platnosci");
        public bool HasPracownicy() => HasElement("Pracownicy");
        public bool HasProdukcjaMRP() => HasElement("ProdukcjaMRP");
        public bool HasRapMagazynoweSzczegolowe() => HasElement("RapMagazynoweSzczegolowe");
        public bool HasReceptury() => HasElement("Receptury");
        public bool HasSrodkiTrwale() => HasElement("SrodkiTrwale");
        public bool HasTowaryPowiazane() => HasElement("TowaryPowiazane");
        public bool HasTreeCatalog() => HasElement("TreeCatalog");
        public bool HasWieloscMagazynow() => HasElement("WieloscMagazynow");
        public bool HasWielowalutowosc() => HasElement("Wielowalutowosc");
        public bool HasZamienniki() => HasElement("Zamienniki");
        public bool HasZlecenia() => HasElement("Zlecenia");
        public bool HasZleceniaTransportowe() => HasElement("ZleceniaTransportowe");
    }
}
