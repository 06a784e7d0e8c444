using Allaren.KSeF.Library;

namespace Allaren.KSeF.Authorization
{
    /// <summary>
    /// Token sesji interaktywnej zwracany przez BeginInteractiveSessionAsync; wartości ustawia tylko biblioteka.
    /// </summary>
    public class KSeFInteractiveSessionToken
    {
        public KSeFInterfaceEnvironmentType EnvironmentType { get; protected set; }

        public string SessionToken { get; protected set; }

        public string ReferenceNumber { get; protected set; }
    }
}
