/*
 * Posts the session-init body and stores the reply's text and numeric status in the fields
 * inherited from KSeFApi. ResponseStatus and StatusResponse therefore describe the latest call on
 * the same instance.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Allaren.KSeF.Commons;

namespace Allaren.KSeF.InitToken
{
    internal class InitTokenApi : KSeFApi
    {
        private HttpClient _httpClient;

        internal InitTokenApi(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        /// <summary>
        /// Posts the InitSessionTokenRequest XML and returns the body as text whatever the status.
        /// </summary>
        internal async Task<string> RequestAsync(Stream body, string apiAddress, string token)
        {
            // StreamContent reads from the stream's current position, so the body must arrive
            // rewound.
            var content = new StreamContent(body);
            content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");

            var requestMessage = new HttpRequestMessage(HttpMethod.Post, apiAddress);
            requestMessage.Content = content;

            // SendAsync returns error statuses as ordinary responses and throws only on transport
            // failures, so callers check ResponseStatus.
            HttpResponseMessage response = await _httpClient.SendAsync(requestMessage);

            responseText = await response.Content.ReadAsStringAsync();
            statusResponse = ((int)response.StatusCode).ToString();

            if (!Enum.TryParse(statusResponse, out responseStatus))
                throw new System.Exception("Error during parsing '" + statusResponse);

            return responseText;
        }
    }
}
