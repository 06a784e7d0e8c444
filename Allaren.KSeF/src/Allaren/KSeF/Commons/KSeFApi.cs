namespace Allaren.KSeF.Commons
{
    /// <summary>
    /// Base of the API call wrappers: keeps the body text and HTTP status of the last response.
    /// </summary>
    internal abstract class KSeFApi
    {
        protected string responseText;
        protected string statusResponse;
        protected ResponseStatus responseStatus;

        internal ResponseStatus ResponseStatus => responseStatus;

        internal string StatusResponse => statusResponse;
    }
}
