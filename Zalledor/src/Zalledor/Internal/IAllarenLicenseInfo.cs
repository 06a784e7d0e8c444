namespace Zalledor.Internal
{
    /// <summary>
    /// What the licence allows: elements, seat counts and the feature flags.
    /// </summary>
    public interface IAllarenLicenseInfo
    {
        bool IsValid { get; }
        LicenseType VersionType { get; }
        int AppLicencesCount { get; }
        int AppReaderLicencesCount { get; }

        bool HasElement(string elementId);
        int ElementQuantity(string elementId);
        int ElementQuantityUsed(string elementId);

        bool HasCRM();
        bool HasCzasozliczarka();
        bool HasDokumenty();
        bool HasEAllarenAPI();
        bool HasExportyZProgramu();
        bool HasExportyZProgramuPodstowawe();
        bool HasKH();
        bool HasKlienci();
        bool HasLudzieKlienta();
        bool HasMWS();
        bool HasMagazyn();
        bool HasObiekty();
        bool HasPlatnosci();
        bool HasPracownicy();
        bool HasProdukcjaMRP();
        bool HasRapMagazynoweSzczegolowe();
        bool HasReceptury();
        bool HasSrodkiTrwale();
        bool HasTowaryPowiazane();
        bool HasTreeCatalog();
        bool HasWieloscMagazynow();
        bool HasWielowalutowosc();
        bool HasZamienniki();
        bool HasZlecenia();
        bool HasZleceniaTransportowe();
    }
}
