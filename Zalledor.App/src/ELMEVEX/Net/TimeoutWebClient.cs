using System;
using System.Net;

namespace ELMEVEX.Net
{
    /// <summary>
    /// A WebClient whose requests give up after the timeout (milliseconds).
    /// </summary>
    public class TimeoutWebClient : WebClient
    {
        public int Timeout { get; }

        public TimeoutWebClient(int timeout)
        {
            Timeout = timeout;
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            var request = base.GetWebRequest(address);
            if (request != null)
                request.Timeout = Timeout;
            return request;
        }
    }
}
