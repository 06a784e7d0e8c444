/*
 * Sends one GET to the given address template after filling in page size and offset, with the
 * session token as a header, through a supplied HttpClient. The raw body and the numeric status
 * are kept in fields inherited from KSeFApi.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

using Allaren.KSeF.Commons;
using Newtonsoft.Json;

using System.Net.Http.Headers;


namespace Allaren.KSeF.SessionActiveStatus
{
    internal class SessionActiveStatusApi : KSeFApi
    {
        private HttpClient _httpClient;

        internal SessionActiveStatusApi(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        internal async Task<string> RequestAsync(string sessionToken, int pageSize, int pageOffset, string apiAddress)
        {
            String _apiAddress = apiAddress.Replace("{PageSize}", pageSize.ToString()).Replace("{PageOffset}", pageOffset.ToString());

            // Changes the client's default headers, so later requests on the same HttpClient also
            // send this Accept value.
            _httpClient.DefaultRequestHeaders.Accept.Clear();
            _httpClient.DefaultRequestHeaders.Accept.Add(MediaTypeWithQualityHeaderValue.Parse("application/json"));

            HttpRequestMessage requestMessage = new HttpRequestMessage(HttpMethod.Get, _apiAddress);
            requestMessage.Headers.Add("SessionToken", sessionToken);

            HttpResponseMessage response = await _httpClient.SendAsync(requestMessage);

            responseText = await response.Content.ReadAsStringAsync();
            // The body is returned whatever the status code. The code's digits, for example "404",
            // are parsed into the inherited responseStatus, and a failed parse throws.
            statusResponse = ((int)response.StatusCode).ToString();

            if (!Enum.TryParse(statusResponse, out responseStatus))
                throw new System.Exception("Error during parsing '" + statusResponse);

            return responseText;
        }
    }
}
