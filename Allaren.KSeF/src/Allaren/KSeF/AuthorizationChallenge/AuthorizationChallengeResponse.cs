/*
 * Deserialized challenge reply: the server timestamp and the challenge string, mapped from
 * camelCase JSON.
 */
using System;
using Newtonsoft.Json;

namespace Allaren.KSeF.AuthorizationChallenge
{

    public class AuthorizationChallengeResponse
    {

        [JsonProperty("timestamp")]
        public DateTimeOffset Timestamp { get; set; }

        [JsonProperty("challenge")] 
        public string Challenge { get; set; }

    }
}
