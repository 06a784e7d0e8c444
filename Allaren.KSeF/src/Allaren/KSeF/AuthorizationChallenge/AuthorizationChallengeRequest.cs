/*
 * JSON body for the challenge request, with camelCase names fixed by JsonProperty.
 */
using Newtonsoft.Json;

namespace Allaren.KSeF.AuthorizationChallenge
{
    public class AuthorizationChallengeRequest
    {
        public AuthorizationChallengeRequest()
        {
            // Created in the constructor so callers can set Type and Identifier without a null
            // check.
            ContextIdentifier = new Contextidentifier();
        }

        [JsonProperty("contextIdentifier")]
        public Contextidentifier ContextIdentifier { get; set; }
    }

    public class Contextidentifier
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("identifier")] 
        public string Identifier { get; set; }
    }
}
