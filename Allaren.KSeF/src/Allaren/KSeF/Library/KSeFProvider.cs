using System.Collections.Generic;
using Allaren.KSeF.Authorization;
using Allaren.KSeF.Library.Implementation;
using Allaren.KSeF.SendingInvoices;
using Allaren.KseF.Library.GetInvoice;
using Allaren.KseF.Library.QueryInvoice;

namespace Allaren.KSeF.Library
{
    /// <summary>
    /// Klasa tworząca instancje obiektów wirtualnych
    /// </summary>
    public static class KSeFProvider
    {
        /// <summary>
        /// Every Create method returns this one shared instance, so all services share its state
        /// and the HttpClient it holds.
        /// </summary>
        private static readonly KSeFServicesImplementation _singleton = new KSeFServicesImplementation();

        /// <summary>
        /// A Dictionary is not thread-safe, so SetConfigurationData must not run while other
        /// threads are reading it.
        /// </summary>
        private static readonly Dictionary<KSeFInterfaceEnvironmentType, IKSeFConfigurationData> _configurationData =
            new Dictionary<KSeFInterfaceEnvironmentType, IKSeFConfigurationData>()
            {
                { KSeFInterfaceEnvironmentType.Test, new KSeFConfigurationDataTest() },
                { KSeFInterfaceEnvironmentType.Demo, new KSeFConfigurationDataDemo() },
                { KSeFInterfaceEnvironmentType.Production, new KSeFConfigurationDataProduction() },
            };


        /// <summary>
        /// Metoda tworząca obiekt służący do uwierzytelnia użytkowników
        /// </summary>
        /// <returns></returns>
        public static IKSeFAuthorizationService CreateAuthorizationService()
		{
			// Not a new object on each call: this returns the same instance as the other factory
			// methods.
			return _singleton;
		}

		/// <summary>
		/// Metoda tworząca obiekt służący do wysyłania dokumentów faktur na serwer
		/// </summary>
		/// <returns></returns>
		public static IKSeFSendingInvoicesService CreateSendingInvoicesService()
		{
			return _singleton;
		}

        /// <summary>
        /// Metoda tworząca obiekt, który pozwala na pobranie faktury z KSeF po podanymu token.
        /// </summary>
        public static IKSeFGetInvoiceContentService GetInvoiceContentService() => _singleton;

        /// <summary>
        /// Metoda tworząca obiekt do pozyskiwania faktur znajdujących się w sysytemie ksef
        /// </summary>
        /// <returns></returns>
        public static IKSeFQueryInvoicesService CreateQueryInvoicesService() => _singleton;

        /// <summary>
        /// Metoda zwrająca parametry niezbędne do działania biblioteki dla atua zmiennych
        /// </summary>
        /// <param name="environmentType"></param>
        /// <returns></returns>
        public static IKSeFConfigurationData GetConfigurationData(KSeFInterfaceEnvironmentType environmentType)
        {
            // Returns null when the environment has no entry, instead of throwing.
            return _configurationData.TryGetValue(environmentType, out var data) ? data : null;
        }

        /// <summary>
        /// Metoda do nadpisnaia obecnych ustawień
        /// </summary>
        /// <param name="environmentType"></param>
        /// <param name="data"></param>
        public static void SetConfigurationData(KSeFInterfaceEnvironmentType environmentType, IKSeFConfigurationData data)
        {
            // Adds a new environment or replaces an existing one; all later lookups in the process
            // use this value, and a null data value is stored as it is.
            _configurationData[environmentType] = data;
        }
    }
}
