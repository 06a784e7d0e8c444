/*
 * Contract for KSeF interactive sessions: BeginInteractiveSessionAsync produces the token that
 * every other method here takes as input, so it has to run first.
 */
using System.Threading.Tasks;
using Allaren.KseF.Library.Session;
using Allaren.KSeF.Library;

namespace Allaren.KSeF.Authorization
{
    public interface IKSeFAuthorizationService
    {
        Task<KSeFInteractiveSessionToken> BeginInteractiveSessionAsync(KSeFInterfaceEnvironmentType environmentType, string nip, string apiToken);

        /// <summary>
        /// Queries a different session, identified by its reference number, using the caller's
        /// session token.
        /// </summary>
        Task<KSeFSessionInfo> CheckCommonSessionStatusAsync(KSeFInteractiveSessionToken interactiveSessionToken, string anotherSessionReferenceNumber);
        Task<KSeFSessionInfo> SessionTerminateAsync(KSeFInteractiveSessionToken interactiveSessionToken);

        Task<KSeFSessionInfo> CheckActiveSessionStatusAsync(KSeFInteractiveSessionToken interactiveSessionToken);
    }
}
