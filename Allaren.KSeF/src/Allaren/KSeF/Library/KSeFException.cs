using System;

namespace Allaren.KSeF.Library
{
	/// <summary>
	/// Typ wyjątku zgłaszany przez wywołania usług KSeF, zawierający, jeśli to możliwe, dodatkowe kody statusów odpowiedzi podrzędnych usług
	/// </summary>
    public class KSeFException : Exception
    {
        /// <summary>
        /// The message passed to the base is filtered first, so Message may differ from the text
        /// given here, while RawResponse keeps the server body unchanged.
        /// </summary>
        internal KSeFException(KSeFExceptionKind kind, string message, string rawResponse = null, Exception innerException = null) : base(FilterMessage(message, kind), innerException)
        {
            Kind = kind;
            RawResponse = rawResponse;
        }

        public KSeFExceptionKind Kind { get; }
        public string RawResponse { get; }

        /// <summary>
        /// For TooManyRequests the caller's message is replaced by a fixed text asking the user to
        /// retry later; every other kind keeps its message unchanged.
        /// </summary>
        private static string FilterMessage(string message, KSeFExceptionKind kind)
        {
            switch(kind)
            {
                case KSeFExceptionKind.TooManyRequests:
                    return "Zbyt wiele żądań do serwera. Proszę spróbować później";
                default:
                    return message;

            }
        }
    }

    
}
