using System;

namespace Allaren.KSeF.InitToken
{
    /// <summary>
    /// Success body of InitToken: the session reference number and the token sent in the
    /// SessionToken header of later calls.
    /// </summary>
    public class InitTokenResponse
    {
        public DateTimeOffset timestamp { get; set; }
        public string referenceNumber { get; set; }
        public Sessiontoken sessionToken { get; set; }
    }

    public class Sessiontoken
    {
        public string token { get; set; }
    }
}
