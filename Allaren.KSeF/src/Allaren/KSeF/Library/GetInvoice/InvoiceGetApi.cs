using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Allaren.KSeF.Commons;

namespace Allaren.KseF.Library.GetInvoice
{
    internal class InvoiceGetApi : KSeFApi
    {
        private HttpClient _httpClient;

        internal InvoiceGetApi(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        /// <summary>
        /// Fills the KSeF number placeholder, sends a GET with the session token header and returns
        /// the response body as a stream whatever the status.
        /// </summary>
        internal async Task<Stream> RequestAsync(string sessionToken, string ksefReferenceNumber, string apiAddress)
        {
            string _apiAddress = apiAddress.Replace("{KSeFReferenceNumber}", ksefReferenceNumber);

            HttpRequestMessage requestMessage = new HttpRequestMessage(HttpMethod.Get, _apiAddress);
            requestMessage.Headers.Add("SessionToken", sessionToken);

            HttpResponseMessage response = await _httpClient.SendAsync(requestMessage);

            statusResponse = ((int)response.StatusCode).ToString();

            if (!Enum.TryParse(statusResponse, out responseStatus))
                throw new System.Exception("Error during parsing '" + statusResponse);

            return await response.Content.ReadAsStreamAsync();
        }
    }
}
