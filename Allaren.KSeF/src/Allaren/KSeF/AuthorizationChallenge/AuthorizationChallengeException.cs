/*
 * Data shapes for a KSeF error response body: one exception block holding service context,
 * timestamp, reference number and a list of coded details.
 */
namespace Allaren.KSeF.AuthorizationChallenge
{
    public class AuthorizationChallengeException
    {
        public Exception exception { get; set; }
        public AuthorizationChallengeException()
        {

        }
    }

    /// <summary>
    /// Inside this namespace this class shadows System.Exception, so code here must name the system
    /// type in full.
    /// </summary>
    public class Exception
    {
        public string serviceCtx { get; set; }
        public string serviceCode { get; set; }
        public string serviceName { get; set; }
        public string timestamp { get; set; }
        public string referenceNumber { get; set; }
        public Exceptiondetaillist[] exceptionDetailList { get; set; }
        public Exception()
        {

        }
    }

    public class Exceptiondetaillist
    {
        public int exceptionCode { get; set; }
        public string exceptionDescription { get; set; }
        public Exceptiondetaillist()
        {

        }
    }
}
