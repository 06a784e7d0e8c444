/*
 * Session state codes with explicit values, so a numeric status maps to a member directly by cast.
 */
namespace Allaren.KseF.Library.Session
{
    public enum KSeFSessionState
    {
      UPOCreated = 200,
      FinishingAuthorization = 310,
      SessionActive = 315,  
      ComunicationClosed  = 350,


      SubprocessAuthorizationVerificationError = 416,
      Unknown = 1000
    }
}
