namespace Zalledor.Data.Resources
{
    /// <summary>
    /// Captions of the data layer (no .resx ships; each text is written from its key).
    /// </summary>
    public static class Names
    {
        public static string DbVersionManager_CreateUpgradeExecutionPlan_Porzadkowanie_bazy => "Tidying up the database";
        public static string DbVersionManager_CreateUpgradeExecutionPlan_Aktualizacja_struktury_bazy => "Upgrading the database structure";
        public static string DbVersionManager_CreateUpgradeExecutionPlan_Zapis_wersji_bazy => "Saving the database version";
        public static string DbVersionManager_DemandUserUpgradePermission_Brak_uprawnien => "The user has no right to upgrade the database.";
        public static string DbVersionManager_UpdateRecordsPermissionsSystems_Instalacja_systemu_uprawnien_dla_ => "Installing the rights system for ";
    }
}
