namespace Zalledor.App.Resources {
    /// <summary>
    ///   Klasa zasobu wymagająca użycia funkcji wyszukiwania i tłumaczenia zasobów z określeniem.
    /// </summary>
    // Ta klasa została automatycznie wygenerowana za pomocą klasy StronglyTypedResourceBuilder
    // przez narzędzie takie jak ResGen lub Visual Studio.
    // Aby dodać lub usunąć składową, edytuj plik ResX i uruchom ponownie narzędzie ResGen
    // z opcją /str lub ponownie utwórz projekt VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Models {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Models() {
        }
        
        /// <summary>
        ///   Zwraca buforowane wystąpienie klasy ResourceManager używane przez tę klasę.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Zalledor.App.ResourcesClasses.Models", typeof(Models).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Przesłania właściwość CurrentUICulture bieżącego wątku dla wszystkich
        ///   przypadków rozpoznawania zasobów za pomocą tej silnie typowanej klasy zasobu.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Zakończyć działanie aplikacji.
        /// </summary>
        public static string BotController_CloseApplication {
            get {
                return ResourceManager.GetString("BotController_CloseApplication", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Liczba aktywnych kursorów bazodanowych.
        /// </summary>
        public static string BotViewModel_ActiveDatabaseCursorsCount {
            get {
                return ResourceManager.GetString("BotViewModel_ActiveDatabaseCursorsCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Średni czas wykonania zapytania API.
        /// </summary>
        public static string BotViewModel_AverageApiQueryTime {
            get {
                return ResourceManager.GetString("BotViewModel_AverageApiQueryTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Liczba aktywnych obiektów DT.
        /// </summary>
        public static string BotViewModel_DTObjectsCount {
            get {
                return ResourceManager.GetString("BotViewModel_DTObjectsCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Liczba aktywnych rekordów DT.
        /// </summary>
        public static string BotViewModel_DTRecordsCount {
            get {
                return ResourceManager.GetString("BotViewModel_DTRecordsCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Zapisywanie logów uruchomione.
        /// </summary>
        public static string BotViewModel_LogsEnabled {
            get {
                return ResourceManager.GetString("BotViewModel_LogsEnabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Zużycie pamięci.
        /// </summary>
        public static string BotViewModel_MemoryUsage {
            get {
                return ResourceManager.GetString("BotViewModel_MemoryUsage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Profil.
        /// </summary>
        public static string BotViewModel_Profile {
            get {
                return ResourceManager.GetString("BotViewModel_Profile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Data uruchomienia.
        /// </summary>
        public static string BotViewModel_StartDateTime {
            get {
                return ResourceManager.GetString("BotViewModel_StartDateTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Status.
        /// </summary>
        public static string BotViewModel_State {
            get {
                return ResourceManager.GetString("BotViewModel_State", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wykonano łącznie zapytań API.
        /// </summary>
        public static string BotViewModel_TotalApiQueryCount {
            get {
                return ResourceManager.GetString("BotViewModel_TotalApiQueryCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Łączny czas zapytań API.
        /// </summary>
        public static string BotViewModel_TotalApiQueryTime {
            get {
                return ResourceManager.GetString("BotViewModel_TotalApiQueryTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Łączny czas zapytań bazodanowych.
        /// </summary>
        public static string BotViewModel_TotalDatabaseQueriesTicks {
            get {
                return ResourceManager.GetString("BotViewModel_TotalDatabaseQueriesTicks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Liczba wykonanych zapytań bazodanowych.
        /// </summary>
        public static string BotViewModel_TotalDatabaseQueryCount {
            get {
                return ResourceManager.GetString("BotViewModel_TotalDatabaseQueryCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wersja systemu.
        /// </summary>
        public static string BotViewModel_AllarenVersion {
            get {
                return ResourceManager.GetString("BotViewModel_AllarenVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Czas działania.
        /// </summary>
        public static string BotViewModel_WorkTime {
            get {
                return ResourceManager.GetString("BotViewModel_WorkTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Klient.
        /// </summary>
        public static string DataSourceItem_Client {
            get {
                return ResourceManager.GetString("DataSourceItem_Client", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do ID.
        /// </summary>
        public static string DataSourceItem_ID {
            get {
                return ResourceManager.GetString("DataSourceItem_ID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Nazwa.
        /// </summary>
        public static string DataSourceItem_Title {
            get {
                return ResourceManager.GetString("DataSourceItem_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Login.
        /// </summary>
        public static string SelectUserViewModel_Login {
            get {
                return ResourceManager.GetString("SelectUserViewModel_Login", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Hasło.
        /// </summary>
        public static string SelectUserViewModel_Password {
            get {
                return ResourceManager.GetString("SelectUserViewModel_Password", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Zaloguj.
        /// </summary>
        public static string SelectUserViewModel_SignIn {
            get {
                return ResourceManager.GetString("SelectUserViewModel_SignIn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Aktualny kod pracownia.
        /// </summary>
        public static string SwitchCompanyOfficeViewModel_CurrentCompanyOfficeId {
            get {
                return ResourceManager.GetString("SwitchCompanyOfficeViewModel_CurrentCompanyOfficeId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Zmień.
        /// </summary>
        public static string SwitchCompanyOfficeViewModel_Switch {
            get {
                return ResourceManager.GetString("SwitchCompanyOfficeViewModel_Switch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Przełącz na kod pracownia.
        /// </summary>
        public static string SwitchCompanyOfficeViewModel_SwitchToCompanyOfficeId {
            get {
                return ResourceManager.GetString("SwitchCompanyOfficeViewModel_SwitchToCompanyOfficeId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Aktualny kod firma.
        /// </summary>
        public static string SwitchCompanyViewModel_CurrentCompanyId {
            get {
                return ResourceManager.GetString("SwitchCompanyViewModel_CurrentCompanyId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Zmień.
        /// </summary>
        public static string SwitchCompanyViewModel_Switch {
            get {
                return ResourceManager.GetString("SwitchCompanyViewModel_Switch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Przełącz na kod firma.
        /// </summary>
        public static string SwitchCompanyViewModel_SwitchToCompanyId {
            get {
                return ResourceManager.GetString("SwitchCompanyViewModel_SwitchToCompanyId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Pobierz.
        /// </summary>
        public static string TakeUserPermissionsViewModel_Take {
            get {
                return ResourceManager.GetString("TakeUserPermissionsViewModel_Take", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do ID użytkownika.
        /// </summary>
        public static string TakeUserPermissionsViewModel_UserId {
            get {
                return ResourceManager.GetString("TakeUserPermissionsViewModel_UserId", resourceCulture);
            }
        }
    }
}
