/*
 * Sends an invoice body with PUT and records the reply's text and numeric status in the fields
 * inherited from KSeFApi. The caller reads them from the same instance after the await.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Allaren.KSeF.Commons;
using MimeTia.InovoiceSend;
using Newtonsoft.Json;

namespace Allaren.KSeF.InovoiceSend
{
    internal class InvoiceSendApi : KSeFApi
    {
        private HttpClient _httpClient;

        internal InvoiceSendApi(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        /// <summary>
        /// Sends the invoice body as JSON with PUT and the session token header; returns the body
        /// as text whatever the status.
        /// </summary>
        internal async Task<string> RequestAsync(InvoiceSendRequestJsonBody content, string sessionToken, string apiAddress)
        {
            var requestMessage = new HttpRequestMessage(HttpMethod.Put, apiAddress);
            requestMessage.Headers.Add("SessionToken", sessionToken);
            // Newtonsoft writes the property names as declared, so lowercase names such as
            // invoiceHash and fileSize reach the JSON unchanged.
            requestMessage.Content = new StringContent(JsonConvert.SerializeObject(content), Encoding.UTF8, "application/json");

            HttpResponseMessage response = await _httpClient.SendAsync(requestMessage);

            responseText = await response.Content.ReadAsStringAsync();
            // The numeric status becomes text: 400 gives "400", which Enum.TryParse then reads as
            // a number rather than as a member name.
            statusResponse = ((int)response.StatusCode).ToString();

            if (!Enum.TryParse(statusResponse, out responseStatus))
                throw new System.Exception("Error during parsing '" + statusResponse);

            return responseText;
        }
    }
}
