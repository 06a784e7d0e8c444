namespace Zalledor.Internal.Enums
{
    /// <summary>
    /// The program's modules; the general settings say which are used.
    /// </summary>
    public enum eModules
    {
        CRM,
        Dispo,
        Dokumenty,
        Kontrahenci,
        KsiegowoscHumanisty,
        Magazyn,
        PlanowanieProdukcjiMRP,
        Platnosci,
        Pracownicy,
        SrodkiTrwale
    }

    /// <summary>
    /// How a standard dialog is called.
    /// </summary>
    public enum eCallType
    {
        NewDialog,
        EditDialog,
        Launch,
        Result
    }

    /// <summary>
    /// Who pays a transfer's charges.
    /// </summary>
    public enum eListKtoPlaci
    {
    }

    /// <summary>
    /// Web-service home-banking formats.
    /// </summary>
    public enum eHBFormatImportuEksportuWS
    {
        ING_Webservice
    }

    /// <summary>
    /// The kind of an external (mobile or web) application using the API.
    /// </summary>
    public enum TypAplikacjiMobilnej
    {
        Website
    }
}
