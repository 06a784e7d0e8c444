/*
 * Shows the library's calling pattern against the Test environment. It opens an interactive
 * session with a tax number and API token, sends an invoice file, turns the processing token into
 * a string and back, then asks the same session for the invoice status to get its KSeF number. Two
 * further methods replace the Test configuration through KSeFProvider, either by wrapping the
 * configuration object currently registered or by registering a new subclass of the base
 * configuration type. Both approaches read the Test configuration registered before the
 * replacement, so what is registered at that moment decides the values they forward.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Allaren.KSeF.Authorization;
using Allaren.KSeF.Library;
using Allaren.KSeF.SendingInvoices;
using Allaren.KseF.Library.QueryInvoice;

namespace Allaren.KSeF
{
    public class Examples
    {
        public async Task<string> WithSerializationExample()
        {
            //Logowanie interaktywne 
            IKSeFAuthorizationService authorizationService = KSeFProvider.CreateAuthorizationService();
            IKSeFSendingInvoicesService invoicesService = KSeFProvider.CreateSendingInvoicesService();
            // Both local functions below capture this session token, so they can only run after
            // this await completes, and both use the same session.
            KSeFInteractiveSessionToken interactiveSessionToken = await authorizationService.BeginInteractiveSessionAsync(KSeFInterfaceEnvironmentType.Test, "nip", "apitoken");

            // The using block disposes the file stream as soon as this local function returns.
            async Task<string> SendAndSerializeAsync()
            {
                using (FileStream fileStream = new FileStream(@"d:\fv.xml", FileMode.Open))
                {
                    var processingToken = invoicesService.SendInvoiceAsync(KSeFInterfaceEnvironmentType.Test, interactiveSessionToken, fileStream);
                    return Serialize(processingToken);
                }
            }

            // Rebuilds the processing token from the string made by SendAndSerializeAsync and asks
            // the same session for that invoice's status, returning only its KSeF number.
            async Task<string> GetKSeFNumberAsync(string processingToken)
            {
                var token = Deserialize<KSeFInvoiceProcessingToken>(processingToken);
                var invoiceData = await invoicesService.GetInvoiceStatusAsync(interactiveSessionToken, token);
                return invoiceData.NumerKSeF;
            }

            // Order matters: the token string exists only after sending, and the status call needs
            // it.
            var serializedToken = await SendAndSerializeAsync();
            return await GetKSeFNumberAsync(serializedToken);
        }

        /// <summary>
        /// Registers a configuration that keeps every Test value except the base address by
        /// wrapping the object registered for Test until now.
        /// </summary>
        public void ZmianaDanychSrodowiska1()
        {
            // Read before SetConfigurationData so the wrapper forwards to the earlier
            // configuration; reading it after registration would make the wrapper forward to
            // itself.
            IKSeFConfigurationData configuratonData = KSeFProvider.GetConfigurationData(KSeFInterfaceEnvironmentType.Test);

            //obsługa domyślnych danych 
            var customConfigurationData = new ConfiguratioDataCustom1(configuratonData);

            KSeFProvider.SetConfigurationData(KSeFInterfaceEnvironmentType.Test, customConfigurationData);
        }

        /// <summary>
        /// The new instance's field initializer runs inside the constructor call, before
        /// SetConfigurationData, so it captures the Test configuration registered beforehand rather
        /// than itself.
        /// </summary>
        public void ZmianaDanychSrodowiska2()
        {
            //ustawienie własnych danych
            KSeFProvider.SetConfigurationData(KSeFInterfaceEnvironmentType.Test, new ConfiguratioDataCustom2());
        }

        private static string Serialize<T>(T obj)
        {
            return string.Empty;
        }

        private static T Deserialize<T>(string value)
        {
            return default(T);
        }

        /// <summary>
        /// PublicKey comes from the Test configuration registered when this object was created.
        /// </summary>
        public class ConfiguratioDataCustom2 : KSeFConfigurationDataBase
        {
            private readonly IKSeFConfigurationData defaultData = KSeFProvider.GetConfigurationData(KSeFInterfaceEnvironmentType.Test);

            public override string PublicKey
            {
                get
                {
                    return defaultData.PublicKey;
                }
            }

            /// <summary>
            /// Only the public key and the base address are overridden here; every other member is
            /// inherited from KSeFConfigurationDataBase.
            /// </summary>
            public override string UrlBaseAddress
            {
                get
                {
                    return "http://custom.api.pl";
                }
            }
        }

        /// <summary>
        /// Decorator over an existing configuration: every member forwards to the wrapped object
        /// except UrlBaseAddress, which returns a fixed custom address. Because it implements the
        /// interface directly, any member added to IKSeFConfigurationData must be added here too.
        /// </summary>
        private class ConfiguratioDataCustom1 : IKSeFConfigurationData
        {
            private readonly IKSeFConfigurationData _originalData;

            /// <summary>
            /// The argument is stored as given: a null value fails with NullReferenceException on
            /// the first forwarded read, and wrapping this instance itself would make every
            /// forwarding getter recurse without end.
            /// </summary>
            public ConfiguratioDataCustom1(IKSeFConfigurationData currentData)
            {
                _originalData = currentData;
            }

            public string PublicKey
            {
                get
                {
                    return _originalData.PublicKey;
                }
            }

            public string ApiAuthorizationChallengeAddress
            {
                get
                {
                    return _originalData.ApiAuthorizationChallengeAddress;
                }
            }

            public string ApiInitSignedAddress
            {
                get
                {
                    return _originalData.ApiInitSignedAddress;
                }
            }

            public string ApiCredentialGrantAddress
            {
                get
                {
                    return _originalData.ApiCredentialGrantAddress;
                }
            }

            public string ApiCredentialStatusAddress
            {
                get
                {
                    return _originalData.ApiCredentialStatusAddress;
                }
            }

            public string ApiInitTokenAddress
            {
                get
                {
                    return _originalData.ApiInitTokenAddress;
                }
            }

            public string ApiSendInovoiceAddress
            {
                get
                {
                    return _originalData.ApiSendInovoiceAddress;
                }
            }

            public string ApiInvoiceStatusAddress
            {
                get
                {
                    return _originalData.ApiInvoiceStatusAddress;
                }
            }

            public string ApiInvoiceGetAddress
            {
                get
                {
                    return _originalData.ApiInvoiceGetAddress;
                }
            }

            public string UrlBaseAddress
            {
                get
                {
                    return "http://custom.api.pl";
                }
            }

            public string ApiActiveSessionStatus
            {
                get
                {
                    return _originalData.ApiActiveSessionStatus;
                }
            }

            public string ApiCommonSessionStatus
            {
                get
                {
                    return _originalData.ApiCommonSessionStatus;
                }
            }

            public string ApiSessionTerminate
            {
                get
                {
                    return _originalData.ApiSessionTerminate;
                }
            }

            public string ApiQueryInvoiceSync
            {
                get
                {
                    return _originalData.ApiQueryInvoiceSync;
                }
            }
        }
    }
}
