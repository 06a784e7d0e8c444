namespace Zalledor.Internal.Enums
{
    /// <summary>
    /// Employee permissions: each is the bit of that number in tb_pracownicy.p_uprawnieniapriv.
    /// </summary>
    public enum ePracownikUprawnienie
    {
        PRACOWNIK_UPRAWNIENIE_0_UZYTKOWNIKI_I_UPRAWNIENIA = 0,
        WlaczenieProgramu,
        PracownikUprawnienie,
        PracownikUprawnienieDlaUslugDodatkowych,
        PRACOWNIK_UPRAWNIENIE_USTAWIENIA_WYGLAD_FORM,
        AllarenLiteDostep,
        DostepDoModulowAllarenEnum_Komunikacja,
        KonfiguracjaEksport,
        ZapiszPlikKonfiguracjiDysk,
        TrybKonsoli,
        WszystkieFirmy,
        ePrzUpr__EditListSettings,
        ePrzUpr__SaveListReport,
        PRACOWNIK_UPRAWNIENIE_28_OPCJE_BLOKADY_POPRAWIANIE_BLEDOW = 28
    }
}
