/*
 * Sends one GET through a supplied HttpClient to the address template it is given, with page size
 * and offset filled in and the session token as a header. The raw body and the status digits are
 * stored in fields inherited from KSeFApi.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

using Allaren.KSeF.Commons;
using Newtonsoft.Json;

using System.Net.Http.Headers;


namespace Allaren.KSeF.SessionTerminate
{
    internal class SessionTerminateApi : KSeFApi
    {
        private HttpClient _httpClient;

        internal SessionTerminateApi(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        internal async Task<string> RequestAsync(string sessionToken, int pageSize, int pageOffset, string apiAddress)
        {
            // Example: pageSize 10 and pageOffset 0 turn {PageSize} and {PageOffset} into 10 and
            // 0; a template without these markers is used unchanged.
            String _apiAddress = apiAddress.Replace("{PageSize}", pageSize.ToString()).Replace("{PageOffset}", pageOffset.ToString());

            _httpClient.DefaultRequestHeaders.Accept.Clear();
            _httpClient.DefaultRequestHeaders.Accept.Add(MediaTypeWithQualityHeaderValue.Parse("application/json"));

            HttpRequestMessage requestMessage = new HttpRequestMessage(HttpMethod.Get, _apiAddress);
            requestMessage.Headers.Add("SessionToken", sessionToken);

            HttpResponseMessage response = await _httpClient.SendAsync(requestMessage);

            responseText = await response.Content.ReadAsStringAsync();
            statusResponse = ((int)response.StatusCode).ToString();

            // Any status code is accepted as long as its digits parse into responseStatus, and the
            // body is returned for error codes too.
            if (!Enum.TryParse(statusResponse, out responseStatus))
                throw new System.Exception("Error during parsing '" + statusResponse);

            return responseText;
        }
    }
}
