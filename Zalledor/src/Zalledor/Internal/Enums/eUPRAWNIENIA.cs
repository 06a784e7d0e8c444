namespace Zalledor.Internal.Enums
{
    /// <summary>
    /// Program permissions: a user has those whose numbers are in tb_pracownicy.p_uprawnienia.
    /// </summary>
    public enum eUPRAWNIENIA
    {
        IMPORTCENNIKAFINALNEG,
        ImportCennikaIndywidualnego,
        ImportMiejscMagazynowych,
        ImportNormatywowTowarow,
        ImportStrukturKonstrukcyjnych,
        LacznoscZKataloBorem,
        OgolneImportDanychZlecenia,
        OgolneKHImport,
        OgolneSystemyMobilne,
        OgolnyImportDanychMag,
        OgolnyImportDanychZestRozl,
        PracownikMonitorowanieUzytkownikow,
        SerwisImportFiltrow,
        SerwisImportKontaktow,
        SerwisSrT,
        ZAMYKANIE_MIESIAC,
        ZajawkaImportArtykulow
    }
}
