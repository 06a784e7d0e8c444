/*
 * Posts a JSON query body to the sync query address after filling in its paging placeholders,
 * sending the session token as a header. The inherited fields responseText, statusResponse and
 * responseStatus receive the body and status of the reply. The raw body text is returned to the
 * caller.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Allaren.KSeF.Commons;

namespace Allaren.KSeF.QueryInvoiceSync
{
    class QueryInvoiceSyncApi : KSeFApi
    {

        private HttpClient _httpClient;

        internal QueryInvoiceSyncApi(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }
        internal async Task<string> RequestAsync(string sessionToken, int pageSize, int pageOffset, string apiAddress, QueryInvoiceSyncRequest body)
        {
            string _apiAddress = apiAddress;
            // For example, PageSize 10 and PageOffset 0 turn the template into
            // "...Sync?PageSize=10&PageOffset=0".
            _apiAddress = _apiAddress.Replace("{PageSize}", pageSize.ToString());
            _apiAddress = _apiAddress.Replace("{PageOffset}", pageOffset.ToString());

            // This changes the default headers of the shared client. Clearing them first stops
            // repeated calls from piling up duplicate Accept values.
            _httpClient.DefaultRequestHeaders.Accept.Clear();
            _httpClient.DefaultRequestHeaders.Accept.Add(MediaTypeWithQualityHeaderValue.Parse("application/json"));
            var content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(body));
            content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");
            var requestMessage = new HttpRequestMessage(HttpMethod.Post, _apiAddress);

            requestMessage.Headers.Add("SessionToken", sessionToken);
            requestMessage.Content = content;
            // A non-success status does not throw here; the body is still read and returned.
            var response = await _httpClient.SendAsync(requestMessage);
            responseText = await response.Content.ReadAsStringAsync();
            statusResponse = ((int)response.StatusCode).ToString();

            // A numeric string parses even when the enum has no member for that value, so this
            // throws only if the text is not a number.
            if (!Enum.TryParse(statusResponse, out responseStatus))
                throw new Exception("Error during parsing '" + statusResponse);

            return responseText;
        }


    }
}
