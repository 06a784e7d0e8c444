namespace Zalledor.UI.Core.Resources
{
    /// <summary>
    /// Texts of the UI core (no .resx ships; each text is written from its key).
    /// </summary>
    public static class Names
    {
        public static string AllarenAppCountdown_CreateRemoteDisconnectFromDatabaseCountdown_Zdalne_rozlaczenie_z_baza_danych_za_0_ => "Zdalne rozłączenie z bazą danych za {0}";
        public static string Cancel => "Anuluj";
        public static string CodeInputWindow_ToString_Czytnik_Prosze_recznie_wprowadzic_kod => "Czytnik - proszę ręcznie wprowadzić kod";
        public static string Logs => "Logi";
        public static string ReaderCodeListenerService_ProcessCode_Nierozpoznany_kod_0_ => "Nierozpoznany kod: {0}";
        public static string ReaderCodeListenerService_ProcessCode_Rozpoznany_kod_0_ => "Rozpoznany kod: {0}";
    }
}
