/*
 * Talks to a remote invoice service over HTTP for four service interfaces: opening an interactive
 * session, sending an invoice, checking invoice and session status, ending a session, listing
 * invoices and downloading invoice content. BeginInteractiveSessionAsync makes two calls in a
 * fixed order, a challenge and then a token exchange, and returns a
 * KSeFInteractiveSessionTokenInternal that holds the session token and its own HttpClient. Every
 * other public method accepts only that internal token type, reads the endpoint addresses from
 * KSeFProvider's configuration, and hands the token's client and session token to a private
 * helper. Each helper sets default headers on that shared client, runs one API object, turns
 * transport exceptions into KSeFException, and then maps the HTTP status either to a deserialized
 * result or to a specific KSeFExceptionKind.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Allaren.KSeF.Authorization;
using Allaren.KSeF.AuthorizationChallenge;
using Allaren.KSeF.Commons;
using Allaren.KSeF.InitToken;
using Allaren.KSeF.InovoiceSend;
using Allaren.KSeF.InvoiceStatus;
using Allaren.KSeF.QueryInvoiceSync;
using Allaren.KSeF.SendingInvoices;
using Allaren.KSeF.SessionActiveStatus;
using Allaren.KSeF.SessionCommonStatus;
using Allaren.KSeF.SessionTerminate;
using Allaren.KseF.Library.GetInvoice;
using Allaren.KseF.Library.QueryInvoice;
using Allaren.KseF.Library.Session;
using Allaren.KseF.Models;
using Exception = System.Exception;

namespace Allaren.KSeF.Library.Implementation
{
    /// <summary>
    /// One instance serves all four interfaces. It keeps no per-session state of its own;
    /// everything a call needs arrives through the token argument.
    /// </summary>
    internal class KSeFServicesImplementation : IKSeFAuthorizationService, IKSeFSendingInvoicesService, IKSeFQueryInvoicesService, IKSeFGetInvoiceContentService
    {
        /// <summary>
        /// Klasa implementuje dodatkowe pola niedostępne z poziomu biblioteki dla tokena sesji interaktywnej
        /// </summary>
        internal class KSeFInteractiveSessionTokenInternal : KSeFInteractiveSessionToken
        {
            /// <summary>
            /// Created on the first read of Client and reused after that, so every request made
            /// with one token shares this client and its default headers.
            /// </summary>
            private HttpClient client;

            public KSeFInteractiveSessionTokenInternal() { }

            public KSeFInteractiveSessionTokenInternal(KSeFInterfaceEnvironmentType environmentType) { EnvironmentType = environmentType; }

            /// <summary>
            /// Chains to the environment constructor, so EnvironmentType is already set when the
            /// session token and reference number are stored.
            /// </summary>
            public KSeFInteractiveSessionTokenInternal(KSeFInterfaceEnvironmentType environmentType, string sessionToken, string sessionReferenceNumber)
                : this(environmentType)
            {
                SessionTokenInternal = sessionToken;
                ReferenceNumberInternal = sessionReferenceNumber;
            }

            /// <summary>
            /// These wrappers read and write the inherited properties, so setting one of them is
            /// the same as setting the base property. This class uses them to fill a token after
            /// the server replies.
            /// </summary>
            public KSeFInterfaceEnvironmentType EnvironmentTypeInternal { get => EnvironmentType; set => EnvironmentType = value; }
            public string SessionTokenInternal { get => SessionToken; set => SessionToken = value; }
            public string ReferenceNumberInternal { get => ReferenceNumber; set => ReferenceNumber = value; }

            /// <summary>
            /// Newtonsoft.Json skips this property when the token is serialized. A token restored
            /// from JSON therefore builds a new client the first time Client is read.
            /// </summary>
            [Newtonsoft.Json.JsonIgnore]
            public HttpClient Client
            {
                get
                {
                    // The base address is taken from EnvironmentType at the moment of creation.
                    // Changing EnvironmentType later does not move an existing client to another
                    // address.
                    if (client == null)
                    {
                        client = new HttpClient();
                        client.BaseAddress = new Uri(KSeFProvider.GetConfigurationData(EnvironmentType).UrlBaseAddress);
                    }

                    return client;
                }
            }
        }

        /// <summary>
        /// Both calls go through ret.Client, so the session opened here uses the same client that
        /// later calls on this token will use. The challenge must run first, because its Challenge
        /// and Timestamp are inputs to the token request.
        /// </summary>
        public async Task<KSeFInteractiveSessionToken> BeginInteractiveSessionAsync(KSeFInterfaceEnvironmentType environmentType, string nip, string apiToken)
        {
            KSeFInteractiveSessionTokenInternal ret = new KSeFInteractiveSessionTokenInternal(environmentType);
            IKSeFConfigurationData conf = KSeFProvider.GetConfigurationData(environmentType);

            // The identifier type is the fixed string "onip", and the nip argument is its value.
            AuthorizationChallengeResponse authorizeChallengeResponse = await authorisationChallengeRunAsync(conf, ret.Client, environmentType, "onip", nip);
            InitTokenResponse initTokenResponse = await initTokenRunAsync(conf, ret.Client, authorizeChallengeResponse, apiToken, nip);

            // Only these two values come from the token response. Later calls read SessionToken
            // back from the returned object and pass it to each API object.
            ret.SessionTokenInternal = initTokenResponse.sessionToken.token;
            ret.ReferenceNumberInternal = initTokenResponse.referenceNumber;

            // Task.FromResult just wraps ret, so awaiting it returns ret at once.
            return await Task.FromResult(ret);
        }

        /// <exception cref="KSeFException"></exception>
        private async Task<AuthorizationChallengeResponse> authorisationChallengeRunAsync(IKSeFConfigurationData conf, HttpClient httpClient, KSeFInterfaceEnvironmentType environmentType, string identifierType, string identifierValue)
        {
            // api is declared outside the try block because its ResponseStatus is read after the
            // request has finished.
            AuthorizationChallengeApi api;
            string response;

            try
            {
                // This client is freshly created, so setting BaseAddress here comes before any
                // request. HttpClient throws InvalidOperationException if BaseAddress is changed
                // after it has sent a request, and the catch below would report that as
                // CommunicationError.
                httpClient.BaseAddress = new Uri(conf.UrlBaseAddress);
                // Clears only the Accept list and replaces it with JSON. Other default headers on
                // the client are left as they are.
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                AuthorizationChallengeRequest request = new AuthorizationChallengeRequest();
                request.ContextIdentifier.Type = identifierType;
                request.ContextIdentifier.Identifier = identifierValue;

                api = new AuthorizationChallengeApi(httpClient);
                response = await api.RunRequestAsync(request, conf.ApiAuthorizationChallengeAddress);

            }
            catch (ArgumentNullException ex)
            {
                // In this step every exception, even an argument error, becomes CommunicationError
                // carrying the original message. The last catch takes any exception the specific
                // catches above did not.
                throw new KSeFException(KSeFExceptionKind.CommunicationError, ex.Message);
            }
            catch (InvalidOperationException ex)
            {
                throw new KSeFException(KSeFExceptionKind.CommunicationError, ex.Message);
            }
            catch (HttpRequestException ex)
            {
                throw new KSeFException(KSeFExceptionKind.CommunicationError, ex.Message);
            }
            catch (TaskCanceledException ex)
            {
                throw new KSeFException(KSeFExceptionKind.CommunicationError, ex.Message);
            }
            catch (Exception ex)
            {
                throw new KSeFException(KSeFExceptionKind.CommunicationError, ex.Message);
            }

            // Parsed before the status check so the fallback branch can look for error codes. The
            // result is null when the body is empty or is not JSON.
            var errorModel = TryDeserialize<ExceptionResponse>(response);

            // Only 201 Created counts as success here.
            if (api.ResponseStatus == ResponseStatus.CREATED)
            {
                try
                {
                    // Only JsonSerializationException is turned into SerializationError. Any other
                    // exception from the deserializer leaves this method unchanged.
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<AuthorizationChallengeResponse>(response);
                }
                catch (Newtonsoft.Json.JsonSerializationException deEx)
                {
                    throw new KSeFException(KSeFExceptionKind.SerializationError, deEx.Message);
                }

            }
            else if (api.ResponseStatus == ResponseStatus.BAD_REQUEST)
            {
                // A 400 reply is reported as an authorization failure, and the raw response body
                // is kept as the message.
                throw new KSeFException(KSeFExceptionKind.AuthorizationError, response);
            }
            else if (api.ResponseStatus == ResponseStatus.TOO_MANY_REQUESTS)
            {
                throw new KSeFException(KSeFExceptionKind.TooManyRequests, response);
            }
            else
            {
                // For any other status, an error body that carries the TooManyRequests code still
                // becomes TooManyRequests. The "is true" test also covers a null errorModel, which
                // then falls through to CommunicationError.
                if (errorModel?.HasExceptionCode(ExceptionDetail.ExceptionCodes.TooManyRequests, out _) is true)
                {
                    throw new KSeFException(KSeFExceptionKind.TooManyRequests, response);
                }
                throw new KSeFException(KSeFExceptionKind.CommunicationError, response);
            }
        }

        /// <exception cref="KSeFException"></exception>
        private async Task<InitTokenResponse> initTokenRunAsync(IKSeFConfigurationData conf, HttpClient httpClient, AuthorizationChallengeResponse challengeResponse, string token, string identifierValue)
        {
            // This is the second step of session opening. It needs the Challenge and Timestamp
            // from the challenge response.
            InitTokenApi api;
            string response;

            try
            {
                api = new InitTokenApi(httpClient);

                // The API token is encrypted with the configured public key together with the
                // challenge timestamp. The request body then carries the encrypted token, the
                // challenge and the identifier.
                string encryptedToken = KSeFHelpers.Create_EncryptedToken(token, conf.PublicKey, challengeResponse.Timestamp);
                Stream body = KSeFHelpers.CreateInitTokenBodyRequest(encryptedToken, challengeResponse.Challenge, identifierValue);

                response = await api.RequestAsync(body, conf.ApiInitTokenAddress, token);
            }
            catch (ArgumentNullException ex)
            {
                // Unlike the challenge step, an ArgumentNullException here is reported as
                // AuthorizationError and not as CommunicationError.
                throw new KSeFException(KSeFExceptionKind.AuthorizationError, ex.Message);
            }
            catch (InvalidOperationException ex)
            {
                throw new KSeFException(KSeFExceptionKind.CommunicationError, ex.Message);
            }
            catch (HttpRequestException ex)
            {
                throw new KSeFException(KSeFExceptionKind.CommunicationError, ex.Message);
            }
            catch (TaskCanceledException ex)
            {
                throw new KSeFException(KSeFExceptionKind.CommunicationError, ex.Message);
            }
            catch (Exception ex)
            {
                throw new KSeFException(KSeFExceptionKind.CommunicationError, ex.Message);
            }

            // 201 returns the parsed response and 400 means AuthorizationError. Every other status
            // becomes CommunicationError without the body being checked for error codes.
            if (api.ResponseStatus == ResponseStatus.CREATED)
            {
                try
                {
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<InitTokenResponse>(response);
                }
                catch (Newtonsoft.Json.JsonSerializationException deEx)
                {
                    throw new KSeFException(KSeFExceptionKind.SerializationError, deEx.Message);
                }

            }
            else if (api.ResponseStatus == ResponseStatus.BAD_REQUEST)
            {
                throw new KSeFException(KSeFExceptionKind.AuthorizationError, response);
            }
            else
            {
                throw new KSeFException(KSeFExceptionKind.CommunicationError, response);
            }
        }

        /// <exception cref="KSeFException"></exception>
        public async Task<KSeFInvoiceProcessingToken> SendInvoiceAsync(KSeFInterfaceEnvironmentType environmentType, KSeFInteractiveSessionToken interactiveSessionToken, Stream xmlDataStream)
        {
            // The endpoint address comes from the environmentType argument, while the client's
            // base address comes from the token's own environment.
            IKSeFConfigurationData conf = KSeFProvider.GetConfigurationData(environmentType);
            // A null token, or any token that is not the internal subclass, fails this test and is
            // rejected with NotAuthorized before any request is made.
            if (!(interactiveSessionToken is KSeFInteractiveSessionTokenInternal tokenInternal))
            {
                throw new KSeFException(KSeFExceptionKind.NotAuthorized, "Błedny token autoryzacji");
            }

            KSeFInvoiceProcessingToken ret = new KSeFInvoiceProcessingToken();

            var httpClient = tokenInternal.Client;
            var sessionToken = tokenInternal.SessionToken;

            // The reply has two reference numbers. referenceNumber is stored as the session
            // reference, and elementReferenceNumber becomes ReferenceNumber, which
            // GetInvoiceStatusAsync later sends to ask about this invoice.
            var response = await sendInvoiceAsync(httpClient, sessionToken, xmlDataStream, conf.ApiSendInovoiceAddress);
            ret.EnvironmentType = environmentType;
            // The processing token keeps the session token that was used for the send.
            // GetInvoiceStatusAsync uses this stored value and not the one held by the interactive
            // token.
            ret.SessionToken = sessionToken;
            ret.SessionReferenceNumber = response.referenceNumber;
            ret.ReferenceNumber = response.elementReferenceNumber;
            ret.SendTime = response.timestamp.DateTime;

            return await Task.FromResult(ret);
        }

        /// <summary>
        /// Unlike the other helpers, this one does not clear or reset the client's default headers.
        /// Whatever an earlier call left on the shared client stays in place.
        /// </summary>
        private async Task<InvoiceSendResponse> sendInvoiceAsync(HttpClient httpClient, string sessionToken, Stream xmlDataStream, string apiAddress)
        {
            InvoiceSendApi api;
            string response;

            try
            {
                //1. odczyt danych XML ze strumienia
                byte[] _xmlBytes;
                // MemoryStream.ToArray copies the whole buffer whatever the stream's Position is.
                // Any other stream is copied from its current position to the end.
                if (xmlDataStream is MemoryStream _memoryStream)
                {
                    _xmlBytes = _memoryStream.ToArray();
                }
                else
                {
                    // The copy is disposed once its bytes have been taken. The caller's stream is
                    // never disposed here.
                    using (var _copyStream = new MemoryStream())
                    {
                        await xmlDataStream.CopyToAsync(_copyStream);
                        _xmlBytes = _copyStream.ToArray();
                    }
                }

                //2. Utworzenie content body dla żądania wysyłki faktury
                var content = KSeFHelpers.CreateInvoiceSendBodyRequest(_xmlBytes);


                api = new InvoiceSendApi(httpClient);
                response = await api.RequestAsync(content, sessionToken, apiAddress);
            }
            catch (ArgumentNullException ex)
            {
                throw new KSeFException(KSeFExceptionKind.AuthorizationError, ex.Message);
            }
            catch (InvalidOperationException ex)
            {
                throw new KSeFException(KSeFExceptionKind.CommunicationError, ex.Message);
            }
            catch (HttpRequestException ex)
            {
                throw new KSeFException(KSeFExceptionKind.CommunicationError, ex.Message);
            }
            catch (TaskCanceledException ex)
            {
                throw new KSeFException(KSeFExceptionKind.CommunicationError, ex.Message);
            }
            catch (Exception ex)
            {
                throw new KSeFException(KSeFExceptionKind.CommunicationError, ex.Message);
            }


            // Sending an invoice succeeds with 202 Accepted, not 201 and not 200.
            if (api.ResponseStatus == ResponseStatus.ACCEPTED)
            {
                try
                {
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<InvoiceSendResponse>(response);
                }
                catch (Newtonsoft.Json.JsonSerializationException deEx)
                {
                    throw new KSeFException(KSeFExceptionKind.SerializationError, deEx.Message);
                }

            }
            else if (api.ResponseStatus == ResponseStatus.BAD_REQUEST)
            {
                // 400 means the document was rejected and 401 means the session was not
                // authorized. Any other status reports api.StatusResponse instead of the body.
                throw new KSeFException(KSeFExceptionKind.DocumentProcessingRejected, response);
            }
            else if (api.ResponseStatus == ResponseStatus.UNAUTHORIZED)
            {
                throw new KSeFException(KSeFExceptionKind.AuthorizationError, response);
            }
            else
            {
                throw new KSeFException(KSeFExceptionKind.HttpResponseStatusNotExpected, api.StatusResponse);
            }
        }

        /// <summary>
        /// Unlike SendInvoiceAsync, this method takes the configuration from the token's
        /// environment.
        /// </summary>
        public async Task<KSeFInvoiceContentData> GetInvoiceContentAsync(KSeFInteractiveSessionToken interactiveSessionToken, string referenceNumber)
        {
            if (!(interactiveSessionToken is KSeFInteractiveSessionTokenInternal tokenInternal))
            {
                throw new KSeFException(KSeFExceptionKind.NotAuthorized, "Błedny token autoryzacji");
            }

            IKSeFConfigurationData conf = KSeFProvider.GetConfigurationData(tokenInternal.EnvironmentType);

            var httpClient = tokenInternal.Client;

            var sessionToken = tokenInternal.SessionToken;

            var ret = new KSeFInvoiceContentData();

            var respponse = await getIonvoiceContentAsync(httpClient, sessionToken, referenceNumber, conf);
            // The stream from the helper is stored as it is. Nothing here reads it, rewinds it or
            // disposes it.
            ret.InvoiceContent = respponse;

            return await Task.FromResult(ret);
        }

        private async Task<System.IO.Stream> getIonvoiceContentAsync(HttpClient httpClient, string sessionToken, string elementReferenceNumber, IKSeFConfigurationData conf)
        {
            InvoiceGetApi api;
            System.IO.Stream responseStream;

            try
            {
                // Clear removes every default header on the shared client, not just Accept.
                // Afterwards only the JSON Accept header is set again, and the session token is
                // passed with each request.
                httpClient.DefaultRequestHeaders.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                api = new InvoiceGetApi(httpClient);

                responseStream = await api.RequestAsync(sessionToken, elementReferenceNumber, conf.ApiInvoiceGetAddress);

            }
            catch (ArgumentNullException ex)
            {
                throw new KSeFException(KSeFExceptionKind.AuthorizationError, ex.Message);
            }
            catch (InvalidOperationException ex)
            {
                throw new KSeFException(KSeFExceptionKind.CommunicationError, ex.Message);
            }
            catch (HttpRequestException ex)
            {
                throw new KSeFException(KSeFExceptionKind.CommunicationError, ex.Message);
            }
            catch (TaskCanceledException ex)
            {
                throw new KSeFException(KSeFExceptionKind.CommunicationError, ex.Message);
            }
            catch (Exception ex)
            {
                throw new KSeFException(KSeFExceptionKind.CommunicationError, ex.Message);
            }

            // On 200 the response stream is returned unread. For the error statuses
            // api.StatusResponse is used as the message, because the body is a stream and not
            // text.
            if (api.ResponseStatus == ResponseStatus.OK)
            {
                return responseStream;
            }
            else if (api.ResponseStatus == ResponseStatus.BAD_REQUEST)
            {
                throw new KSeFException(KSeFExceptionKind.DocumentProcessingRejected, api.StatusResponse);
            }
            else if (api.ResponseStatus == ResponseStatus.UNAUTHORIZED)
            {
                throw new KSeFException(KSeFExceptionKind.AuthorizationError, api.StatusResponse);
            }
            else if (api.ResponseStatus == ResponseStatus.NOT_FOUND)
            {
                // A 404 reply is reported as ContentIsEmpty, not as a communication failure.
                throw new KSeFException(KSeFExceptionKind.ContentIsEmpty, api.StatusResponse);
            }
            else
            {
                throw new KSeFException(KSeFExceptionKind.HttpResponseStatusNotExpected, api.StatusResponse);
            }
        }

        public async Task<IKSeFInvoiceData> GetInvoiceStatusAsync(KSeFInteractiveSessionToken interactiveSessionToken, KSeFInvoiceProcessingToken processingToken)
        {
            // The configuration is read from the token before the type check. A null token
            // therefore fails on this line instead of with NotAuthorized.
            IKSeFConfigurationData conf = KSeFProvider.GetConfigurationData(interactiveSessionToken.EnvironmentType);
            if (!(interactiveSessionToken is KSeFInteractiveSessionTokenInternal tokenInternal))
            {
                throw new KSeFException(KSeFExceptionKind.NotAuthorized, "Błedny token autoryzacji");
            }

            KSeFInvoiceData ret = new KSeFInvoiceData();

            // Sends the invoice's ReferenceNumber and the session token stored in the processing
            // token, together with the interactive token's client.
            var response = await getInvoiceStatusAsync(tokenInternal.Client, processingToken.ReferenceNumber, processingToken.SessionToken, conf);

            // Only processingCode 200 fills the result and sets IsCompleted. Codes from 400 to 499
            // throw. Any other code, for example 100, returns an empty KSeFInvoiceData with
            // IsCompleted still false, so callers can poll again.
            if (response.processingCode == 200)
            {
                ret.NumerKSeF = response.invoiceStatus.ksefReferenceNumber;
                ret.IsCompleted = true;
                // The acquisition time stays null when the server sends no timestamp.
                ret.AcquisitionTime = response.invoiceStatus.acquisitionTimestamp?.DateTime;
            }
            else if (response.processingCode >= 400 && response.processingCode < 500)
            {
                // The whole response is serialized into the exception as a third argument, so
                // callers can inspect every field the server returned.
                throw new KSeFException(KSeFExceptionKind.DataErrorFromServer, response.processingDescription, Newtonsoft.Json.JsonConvert.SerializeObject(response));
            }

            return await Task.FromResult(ret);
        }

        /// <summary>
        /// The parameter order is client, element reference number, session token, and
        /// configuration. This differs from getIonvoiceContentAsync, which takes the session token
        /// before the reference number.
        /// </summary>
        private async Task<Allaren.KSeF.InvoiceStatus.InvoiceStatusResponse> getInvoiceStatusAsync(HttpClient httpClient, string elementReferenceNumber, string sessionToken, IKSeFConfigurationData conf)
        {
            string details;
            InvoiceStatusApi api;
            string response;
            try
            {
                httpClient.DefaultRequestHeaders.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                api = new InvoiceStatusApi(httpClient);

                response = await api.RequestAsync(sessionToken, elementReferenceNumber, conf.ApiInvoiceStatusAddress);
            }
            catch (ArgumentNullException ex)
            {
                throw new KSeFException(KSeFExceptionKind.AuthorizationError, ex.Message);
            }
            catch (InvalidOperationException ex)
            {
                throw new KSeFException(KSeFExceptionKind.CommunicationError, ex.Message);
            }
            catch (HttpRequestException ex)
            {
                throw new KSeFException(KSeFExceptionKind.CommunicationError, ex.Message);
            }
            catch (TaskCanceledException ex)
            {
                throw new KSeFException(KSeFExceptionKind.CommunicationError, ex.Message);
            }
            catch (Exception ex)
            {
                throw new KSeFException(KSeFExceptionKind.CommunicationError, ex.Message);
            }

            // Parsed ahead of the status check so that a 400 reply can be examined for a specific
            // error code.
            var errorModel = TryDeserialize<ExceptionResponse>(response);

            if (api.ResponseStatus == ResponseStatus.OK)
            {
                try
                {
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<InvoiceStatusResponse>(response);
                }
                catch (Newtonsoft.Json.JsonSerializationException deEx)
                {
                    throw new KSeFException(KSeFExceptionKind.SerializationError, deEx.Message);
                }

            }
            else if (api.ResponseStatus == ResponseStatus.BAD_REQUEST)
            {
                // If a 400 body carries the InteractiveSessionClosed code, the exception uses the
                // details text from that code. Otherwise it gets a fixed message and keeps the raw
                // body as its third argument.
                if (errorModel?.HasExceptionCode(ExceptionDetail.ExceptionCodes.InteractiveSessionClosed, out details) is true)
                {
                    throw new KSeFException(KSeFExceptionKind.InteractiveSessionClosed, details, response);
                }
                throw new KSeFException(KSeFExceptionKind.DocumentProcessingRejected, "Nie znaleziono podanego dokumentu", response);
            }
            else if (api.ResponseStatus == ResponseStatus.UNAUTHORIZED)
            {
                throw new KSeFException(KSeFExceptionKind.AuthorizationError, response);
            }
            else if (api.ResponseStatus == ResponseStatus.NOT_FOUND)
            {
                throw new KSeFException(KSeFExceptionKind.ContentIsEmpty, response);
            }
            else
            {
                throw new KSeFException(KSeFExceptionKind.HttpResponseStatusNotExpected, api.StatusResponse);
            }
        }

        /// <summary>
        /// Asks about a session given by its reference number, authenticated with the session token
        /// of the token passed in.
        /// </summary>
        public async Task<KSeFSessionInfo> CheckCommonSessionStatusAsync(KSeFInteractiveSessionToken interactiveSessionToken, string anotherSessionReferenceNumber)
        {
            if (!(interactiveSessionToken is KSeFInteractiveSessionTokenInternal tokenInternal))
            {
                throw new KSeFException(KSeFExceptionKind.NotAuthorized, "Błedny token autoryzacji");
            }

            IKSeFConfigurationData conf = KSeFProvider.GetConfigurationData(interactiveSessionToken.EnvironmentType);

            return await checkCommonSessionStatusAsync(tokenInternal.Client, anotherSessionReferenceNumber, tokenInternal.SessionToken, conf);
        }

        /// <summary>
        /// All three session helpers share one pattern: 200 is parsed as
        /// SessionCommonStatusResponse and copied into KSeFSessionInfo, while 400, 401 and 404 each
        /// map to their own exception kind.
        /// </summary>
        private async Task<KSeFSessionInfo> checkCommonSessionStatusAsync(HttpClient httpClient, string referenceNumber, string sessionToken, IKSeFConfigurationData conf)
        {
            Allaren.KSeF.SessionCommonStatus.SessionCommonStatusApi api;
            string response;
            try
            {
                httpClient.DefaultRequestHeaders.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                api = new Allaren.KSeF.SessionCommonStatus.SessionCommonStatusApi(httpClient);

                response = await api.RequestAsync(sessionToken, referenceNumber, conf.ApiCommonSessionStatus);
            }
            catch (ArgumentNullException ex)
            {
                throw new KSeFException(KSeFExceptionKind.AuthorizationError, ex.Message);
            }
            catch (InvalidOperationException ex)
            {
                throw new KSeFException(KSeFExceptionKind.CommunicationError, ex.Message);
            }
            catch (HttpRequestException ex)
            {
                throw new KSeFException(KSeFExceptionKind.CommunicationError, ex.Message);
            }
            catch (TaskCanceledException ex)
            {
                throw new KSeFException(KSeFExceptionKind.CommunicationError, ex.Message);
            }
            catch (Exception ex)
            {
                throw new KSeFException(KSeFExceptionKind.CommunicationError, ex.Message);
            }

            if (api.ResponseStatus == ResponseStatus.OK)
            {
                try
                {
                    var result = Newtonsoft.Json.JsonConvert.DeserializeObject<SessionCommonStatusResponse>(response);
                    // Only the processing code, the description and the upo field are carried into
                    // the returned KSeFSessionInfo.
                    return new KSeFSessionInfo(result.processingCode, result.processingDescription, result.upo);
                }
                catch (Newtonsoft.Json.JsonSerializationException deEx)
                {
                    throw new KSeFException(KSeFExceptionKind.SerializationError, deEx.Message);
                }

            }
            else if (api.ResponseStatus == ResponseStatus.BAD_REQUEST)
            {
                throw new KSeFException(KSeFExceptionKind.DocumentProcessingRejected, response);
            }
            else if (api.ResponseStatus == ResponseStatus.UNAUTHORIZED)
            {
                throw new KSeFException(KSeFExceptionKind.AuthorizationError, response);
            }
            else if (api.ResponseStatus == ResponseStatus.NOT_FOUND)
            {
                throw new KSeFException(KSeFExceptionKind.ContentIsEmpty, response);
            }
            else
            {
                throw new KSeFException(KSeFExceptionKind.HttpResponseStatusNotExpected, api.StatusResponse);
            }
        }

        /// <summary>
        /// Ends the session named by the token's session token. The token object itself is not
        /// changed or cleared.
        /// </summary>
        public async Task<KSeFSessionInfo> SessionTerminateAsync(KSeFInteractiveSessionToken interactiveSessionToken)
        {
            if (!(interactiveSessionToken is KSeFInteractiveSessionTokenInternal tokenInternal))
            {
                throw new KSeFException(KSeFExceptionKind.NotAuthorized, "Błedny token autoryzacji");
            }

            IKSeFConfigurationData conf = KSeFProvider.GetConfigurationData(interactiveSessionToken.EnvironmentType);

            return await sessionTerminateAsync(tokenInternal.Client, tokenInternal.SessionToken, conf);
        }

        private async Task<KSeFSessionInfo> sessionTerminateAsync(HttpClient httpClient, string sessionToken, IKSeFConfigurationData conf)
        {
            Allaren.KSeF.SessionTerminate.SessionTerminateApi api;
            string response;
            try
            {
                httpClient.DefaultRequestHeaders.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                api = new Allaren.KSeF.SessionTerminate.SessionTerminateApi(httpClient);

                // The fixed arguments 1 and 100 are passed through to the API object as they are.
                response = await api.RequestAsync(sessionToken, 1, 100, conf.ApiSessionTerminate);
            }
            catch (ArgumentNullException ex)
            {
                throw new KSeFException(KSeFExceptionKind.AuthorizationError, ex.Message);
            }
            catch (InvalidOperationException ex)
            {
                throw new KSeFException(KSeFExceptionKind.CommunicationError, ex.Message);
            }
            catch (HttpRequestException ex)
            {
                throw new KSeFException(KSeFExceptionKind.CommunicationError, ex.Message);
            }
            catch (TaskCanceledException ex)
            {
                throw new KSeFException(KSeFExceptionKind.CommunicationError, ex.Message);
            }
            catch (Exception ex)
            {
                throw new KSeFException(KSeFExceptionKind.CommunicationError, ex.Message);
            }

            if (api.ResponseStatus == ResponseStatus.OK)
            {
                try
                {
                    // The terminate reply is read with the same response type as the status calls,
                    // so the caller receives the same KSeFSessionInfo shape.
                    var result = Newtonsoft.Json.JsonConvert.DeserializeObject<SessionCommonStatusResponse>(response);
                    return new KSeFSessionInfo(result.processingCode, result.processingDescription, result.upo);
                }
                catch (Newtonsoft.Json.JsonSerializationException deEx)
                {
                    throw new KSeFException(KSeFExceptionKind.SerializationError, deEx.Message);
                }

            }
            else if (api.ResponseStatus == ResponseStatus.BAD_REQUEST)
            {
                throw new KSeFException(KSeFExceptionKind.DocumentProcessingRejected, response);
            }
            else if (api.ResponseStatus == ResponseStatus.UNAUTHORIZED)
            {
                throw new KSeFException(KSeFExceptionKind.AuthorizationError, response);
            }
            else if (api.ResponseStatus == ResponseStatus.NOT_FOUND)
            {
                throw new KSeFException(KSeFExceptionKind.ContentIsEmpty, response);
            }
            else
            {
                throw new KSeFException(KSeFExceptionKind.HttpResponseStatusNotExpected, api.StatusResponse);
            }
        }

        /// <summary>
        /// Reports on the session that belongs to this token, with no reference number needed.
        /// </summary>
        public async Task<KSeFSessionInfo> CheckActiveSessionStatusAsync(KSeFInteractiveSessionToken interactiveSessionToken)
        {
            if (!(interactiveSessionToken is KSeFInteractiveSessionTokenInternal tokenInternal))
            {
                throw new KSeFException(KSeFExceptionKind.NotAuthorized, "Błedny token autoryzacji");
            }

            IKSeFConfigurationData conf = KSeFProvider.GetConfigurationData(interactiveSessionToken.EnvironmentType);

            return await checkActiveSessionStatusAsync(tokenInternal.Client, tokenInternal.SessionToken, conf);
        }

        private async Task<KSeFSessionInfo> checkActiveSessionStatusAsync(HttpClient httpClient, string sessionToken, IKSeFConfigurationData conf)
        {
            Allaren.KSeF.SessionActiveStatus.SessionActiveStatusApi api;
            string response;
            try
            {
                httpClient.DefaultRequestHeaders.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                api = new Allaren.KSeF.SessionActiveStatus.SessionActiveStatusApi(httpClient);

                // Uses the same fixed arguments 1 and 100 as the terminate call.
                response = await api.RequestAsync(sessionToken, 1, 100, conf.ApiActiveSessionStatus);
            }
            catch (ArgumentNullException ex)
            {
                throw new KSeFException(KSeFExceptionKind.AuthorizationError, ex.Message);
            }
            catch (InvalidOperationException ex)
            {
                throw new KSeFException(KSeFExceptionKind.CommunicationError, ex.Message);
            }
            catch (HttpRequestException ex)
            {
                throw new KSeFException(KSeFExceptionKind.CommunicationError, ex.Message);
            }
            catch (TaskCanceledException ex)
            {
                throw new KSeFException(KSeFExceptionKind.CommunicationError, ex.Message);
            }
            catch (Exception ex)
            {
                throw new KSeFException(KSeFExceptionKind.CommunicationError, ex.Message);
            }

            if (api.ResponseStatus == ResponseStatus.OK)
            {
                try
                {
                    var result = Newtonsoft.Json.JsonConvert.DeserializeObject<SessionCommonStatusResponse>(response);
                    return new KSeFSessionInfo(result.processingCode, result.processingDescription, result.upo);
                }
                catch (Newtonsoft.Json.JsonSerializationException deEx)
                {
                    throw new KSeFException(KSeFExceptionKind.SerializationError, deEx.Message);
                }

            }
            else if (api.ResponseStatus == ResponseStatus.BAD_REQUEST)
            {
                throw new KSeFException(KSeFExceptionKind.DocumentProcessingRejected, response);
            }
            else if (api.ResponseStatus == ResponseStatus.UNAUTHORIZED)
            {
                throw new KSeFException(KSeFExceptionKind.AuthorizationError, response);
            }
            else if (api.ResponseStatus == ResponseStatus.NOT_FOUND)
            {
                throw new KSeFException(KSeFExceptionKind.ContentIsEmpty, response);
            }
            else
            {
                throw new KSeFException(KSeFExceptionKind.HttpResponseStatusNotExpected, api.StatusResponse);
            }
        }

        /// <summary>
        /// When subjectType is null, one query runs for each value of the SubjectType enum, one
        /// after another, and all results are merged into one list. Each query asks for a single
        /// page only, with limit 100 and offset 0 unless values are given. Later pages are not
        /// fetched.
        /// </summary>
        public async Task<KSeFQueryInvoicesData> GetInvoicesListAsync(KSeFInteractiveSessionToken interactiveSessionToken, DateTime dateFrom, DateTime dateTo, SubjectType? subjectType = null, int? limitValue = null, int? offsetValue = null)
        {
            if (!(interactiveSessionToken is KSeFInteractiveSessionTokenInternal tokenInternal))
            {
                throw new KSeFException(KSeFExceptionKind.NotAuthorized, "Błedny token autoryzacji");
            }

            IKSeFConfigurationData conf = KSeFProvider.GetConfigurationData(tokenInternal.EnvironmentTypeInternal);

            var httpClient = tokenInternal.Client;

            var sessionToken = tokenInternal.SessionToken;

            // Enum.GetValues returns every declared value, so adding a member to SubjectType adds
            // one more request to each call that does not name a subject type.
            var subjectsTypes = subjectType.HasValue ? new[] { subjectType.Value } : Enum.GetValues(typeof(SubjectType)).Cast<SubjectType>().ToArray();

            var items = new List<IKSeFDocumentData>();

            foreach (var subjectTypeItem in subjectsTypes)
            {
                // Each subject type gets its own request object. The dates, limit and offset are
                // the same for each, and only subjectType differs.
                var request = new QueryInvoiceSyncRequest
                {
                    queryCriteria = new QueryCriteriaInvoiceRangeType
                    {
                        subjectType = subjectTypeItem.ToString(),
                        invoicingDateFrom = dateFrom,
                        invoicingDateTo = dateTo,
                        Limit = limitValue ?? 100,
                        Offset = offsetValue ?? 0
                    }
                };

                var response = await getInvoiceListAsync(httpClient, sessionToken, conf, request);
                // For example, two subject types that each return 100 headers give 200 items. Each
                // item is tagged with the subject type of the query that returned it.
                if (response.invoiceHeaderList.Length > 0)
                {
                    foreach (var invoiceHeader in response.invoiceHeaderList)
                    {
                        items.Add(new KSeFDocumentData(invoiceHeader, subjectTypeItem));
                    }
                }
            }

            // When no query returns a header, the result is null and not an empty
            // KSeFQueryInvoicesData, so callers must check for null.
            if (!items.Any()) return null;

            var ret = new KSeFQueryInvoicesData();
            ret.Items = items.ToArray();

            return ret;
        }

        /// <summary>
        /// Implementacja danych dokumentu z nagłówka faktury zwróconego przez zapytanie o listę faktur
        /// </summary>
        private class KSeFDocumentData : IKSeFDocumentData
        {
            /// <summary>
            /// Wraps one header from the list response. The subject type of its query decides which
            /// party the IssuedByOrTo properties report.
            /// </summary>
            private Allaren.KSeF.QueryInvoiceSync.Invoiceheaderlist Item { get; }
            private SubjectType SubjectType { get; }

            public KSeFDocumentData(Allaren.KSeF.QueryInvoiceSync.Invoiceheaderlist item, SubjectType subjectType)
            {
                Item = item;
                SubjectType = subjectType;
            }

            public DateTime AcquisitionTimestamp => Item.acquisitionTimestamp;
            public string ReferenceNumber => Item.ksefReferenceNumber;
            public string IssuerInvoiceNumber => Item.invoiceReferenceNumber;
            /// <summary>
            /// The date string is parsed with the current culture. A value that cannot be parsed
            /// becomes DateTime.MinValue instead of throwing.
            /// </summary>
            public DateTime InvoicingDate => DateTime.TryParse(Item.invoicingDate, out var ret) ? ret : DateTime.MinValue;

            /// <summary>
            /// subject1 and any unlisted value read the subjectTo side, and subject2 reads the
            /// subjectBy side. A missing part anywhere along the chain gives null.
            /// </summary>
            public string IssuedByOrToNip
            {
                get
                {
                    switch (SubjectType)
                    {
                        case SubjectType.subject1:
                            return Item.subjectTo?.issuedToIdentifier?.identifier;
                        case SubjectType.subject2:
                            return Item.subjectBy?.issuedByIdentifier?.identifier;
                        default:
                            return Item.subjectTo?.issuedToIdentifier?.identifier;
                    }
                }
            }
            /// <summary>
            /// Chooses a side by the same rule as IssuedByOrToNip, but returns the full name.
            /// </summary>
            public string IssuedByOrToName
            {
                get
                {
                    switch (SubjectType)
                    {
                        case SubjectType.subject1:
                            return Item.subjectTo?.issuedToName?.fullName;
                        case SubjectType.subject2:
                            return Item.subjectBy?.issuedByName?.fullName;
                        default:
                            return Item.subjectTo?.issuedToName?.fullName;
                    }
                }
            }
            /// <summary>
            /// These three amounts are passed straight through from the header without any
            /// calculation.
            /// </summary>
            public decimal NetValue => Item.net;
            public decimal VatValue => Item.vat;
            public decimal GrossValue => Item.gross;
        }

        /// <summary>
        /// Metoda wykonuje zapytanie o listę faktur dla podanego kontekstu
        /// </summary>
        /// <param name="request">Żądanie usługi Query- InvoiceSync z kryteriami zapytania</param>
        /// <returns>Odpowiedź z listą nagłówków faktur, domyślnie z paginacją 100 pozycji</returns>
        /// <exception cref="KSeFException">Zgłaszany przy błędzie komunikacji lub nieoczekiwanej odpowiedzi serwera.</exception>
        private async Task<QueryInovoiceSyncResponse> getInvoiceListAsync(HttpClient client, string sessionToken, IKSeFConfigurationData conf, QueryInvoiceSyncRequest request)
        {
            // Limit and offset are taken from the criteria object and sent both as call arguments
            // and inside the request body.
            QueryInvoiceSyncApi api;
            string response;
            try
            {
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                api = new QueryInvoiceSyncApi(client);
                // These defaults apply only when the criteria are not a
                // QueryCriteriaInvoiceRangeType, including when they are null, which falls to the
                // default case of the switch.
                int limit = 100;
                int offset = 0;
                switch (request.queryCriteria)
                {
                    case QueryCriteriaInvoiceRangeType criteriaCasted:
                        limit = criteriaCasted.Limit;
                        offset = criteriaCasted.Offset;
                        break;
                    default: break;
                }

                response = await api.RequestAsync(sessionToken, limit, offset, conf.ApiQueryInvoiceSync, request);
            }
            catch (ArgumentNullException ex)
            {
                throw new KSeFException(KSeFExceptionKind.AuthorizationError, ex.Message);
            }
            catch (InvalidOperationException ex)
            {
                throw new KSeFException(KSeFExceptionKind.CommunicationError, ex.Message);
            }
            catch (HttpRequestException ex)
            {
                throw new KSeFException(KSeFExceptionKind.CommunicationError, ex.Message);
            }
            catch (TaskCanceledException ex)
            {
                throw new KSeFException(KSeFExceptionKind.CommunicationError, ex.Message);
            }
            catch (Exception ex)
            {
                throw new KSeFException(KSeFExceptionKind.CommunicationError, ex.Message);
            }

            // Parsed early so that a 400 reply can be checked for the NotAuthorized code.
            var errorModel = TryDeserialize<ExceptionResponse>(response);

            if (api.ResponseStatus == ResponseStatus.OK)
            {
                try
                {
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<QueryInovoiceSyncResponse>(response);
                }
                catch (Newtonsoft.Json.JsonSerializationException deEx)
                {
                    throw new KSeFException(KSeFExceptionKind.SerializationError, deEx.Message);
                }

            }
            else if (api.ResponseStatus == ResponseStatus.BAD_REQUEST)
            {
                // A 400 body with the NotAuthorized code gets its own kind,
                // NotAuthorizedDuringGetInvoicesList. Any other 400 is treated as a rejected
                // request.
                if (errorModel?.HasExceptionCode(ExceptionDetail.ExceptionCodes.NotAuthorized, out _) is true)
                {
                    throw new KSeFException(KSeFExceptionKind.NotAuthorizedDuringGetInvoicesList, response);
                }
                throw new KSeFException(KSeFExceptionKind.DocumentProcessingRejected, response);
            }
            else if (api.ResponseStatus == ResponseStatus.UNAUTHORIZED)
            {
                throw new KSeFException(KSeFExceptionKind.AuthorizationError, response);
            }
            else if (api.ResponseStatus == ResponseStatus.NOT_FOUND)
            {
                throw new KSeFException(KSeFExceptionKind.ContentIsEmpty, response);
            }
            else if (api.ResponseStatus == ResponseStatus.TOO_MANY_REQUESTS)
            {
                throw new KSeFException(KSeFExceptionKind.TooManyRequests, response);
            }
            else
            {
                throw new KSeFException(KSeFExceptionKind.HttpResponseStatusNotExpected, api.StatusResponse);
            }
        }

        /// <summary>
        /// Used to peek at error bodies without throwing. For reference types the default is null,
        /// which is why callers test the result with ?. and "is true".
        /// </summary>
        private T TryDeserialize<T>(string text)
        {
            // An empty or whitespace body gives the default value at once, without calling the
            // deserializer.
            if (String.IsNullOrWhiteSpace(text))
                return default;

            try
            {
                return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(text);
            }
            catch (Exception)
            {
                // Any exception from the deserializer is swallowed, so a body that is not JSON
                // simply gives the default value.
                return default;
            }
        }
    }
}
