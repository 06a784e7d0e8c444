/*
 * Posts one authorization challenge request to KSeF as JSON and returns the raw response body. It
 * also stores the body and HTTP status in inherited members, where callers can inspect them.
 */
using System;
using System.Text;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Allaren.KSeF.Commons;

namespace Allaren.KSeF.AuthorizationChallenge
{
    internal class AuthorizationChallengeApi : KSeFApi 
    {

        internal AuthorizationChallengeApi(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }
        private HttpClient _httpClient { get; set; }
        internal async Task<string> RunRequestAsync(AuthorizationChallengeRequest requestString, string apiAddress)
        {
            // These Accept settings change the shared client's defaults, so they stay in force for
            // every later request sent through it.
            _httpClient.DefaultRequestHeaders.Accept.Clear();
            _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            var requestContent = JsonConvert.SerializeObject(requestString);

            var requestMessage = new HttpRequestMessage(HttpMethod.Post, apiAddress);
            requestMessage.Content = new StringContent(requestContent, Encoding.UTF8, "application/json");

            var response = await _httpClient.SendAsync(requestMessage);

     
            responseText = await response.Content.ReadAsStringAsync();

            // For example, status 401 becomes the text "401", which parses to
            // ResponseStatus.UNAUTHORIZED. The body is returned whatever the status is.
            statusResponse = ((int)response.StatusCode).ToString();

            // System.Exception is written in full because this namespace declares its own
            // Exception class.
            if (!Enum.TryParse(statusResponse, out responseStatus))
                throw new System.Exception("Error during parsing '" + statusResponse);

            return responseText;
        }

       
    }
}
