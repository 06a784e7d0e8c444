/*
 * Asks for one invoice's processing status with a GET and keeps the reply's text and numeric
 * status in the fields inherited from KSeFApi, to be read from the same instance after the await.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Allaren.KSeF.Commons;

namespace Allaren.KSeF.InvoiceStatus
{
    internal class InvoiceStatusApi : KSeFApi
    {
        private HttpClient _httpClient;

        internal InvoiceStatusApi(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        /// <summary>
        /// Fills the element reference number placeholder, sends a GET with the session token
        /// header and returns the body as text whatever the status.
        /// </summary>
        internal async Task<string> RequestAsync(string sessionToken, string elementReferenceNumber, string apiAddress)
        {
            // The address template must contain the literal {InvoiceElementReferenceNumber},
            // otherwise it is used unchanged. Example: ".../{InvoiceElementReferenceNumber}" with
            // "R1" gives ".../R1". A null number removes the placeholder.
            string _apiAddress = apiAddress.Replace("{InvoiceElementReferenceNumber}", elementReferenceNumber);

            HttpRequestMessage requestMessage = new HttpRequestMessage(HttpMethod.Get, _apiAddress);
            requestMessage.Headers.Add("SessionToken", sessionToken);

            HttpResponseMessage response = await _httpClient.SendAsync(requestMessage);

            responseText = await response.Content.ReadAsStringAsync();
            statusResponse = ((int)response.StatusCode).ToString();

            if (!Enum.TryParse(statusResponse, out responseStatus))
                throw new System.Exception("Error during parsing '" + statusResponse);

            return responseText;
        }
    }
}
