namespace Zalledor.Internal.Enums
{
    /// <summary>
    /// The kinds of records and lists of the program.
    /// </summary>
    public enum eDataType
    {
        dokument,
        FA,
        field,
        Klient,
        Kontrahent,
        Kartotekowe,
        TW,
        Pracownicy,
        MIEJADRMAGAZYNOWY0,
        _PracaCzasozliczarki,
        CListaPZamowienD,
        CListaTransakcjiCommonD,
        CRM__Events__StageType__Search,
        CRM__Events__User__Search,
        MBasicObject,
        MSchematWymiany,
        Zdarzenie,
        KlientOsoba,
        CListaZamowienD
    }
}
