/*
 * Turns a numeric session status code into a KSeFSessionState, alongside its description and
 * receipt text, and keeps the raw code internal.
 */
using Allaren.KSeF.SessionActiveStatus;

namespace Allaren.KseF.Library.Session
{
    public class KSeFSessionInfo
    {
        internal KSeFSessionInfo(int code, string description, string upo)
        {
            Code = code;
            Description = description;
            UPO = upo;
        }

        internal int Code { get; }
        public string Description { get; }
        public string UPO { get; }
        public KSeFSessionState State
        {
            get
            {
                switch (Code)
                {
                    case 200:
                        return KSeFSessionState.UPOCreated;
                    case 310:
                        return KSeFSessionState.FinishingAuthorization;
                    case 350:
                        return KSeFSessionState.ComunicationClosed;
                    case 315:
                        return KSeFSessionState.SessionActive;
                    case 416:
                        return KSeFSessionState.SubprocessAuthorizationVerificationError;
                    default:
                        // Other 3xx codes are cast straight to the enum, so 320 yields
                        // (KSeFSessionState)320 whether or not a member has that value. Codes
                        // outside 300–399 that are not listed, such as 404, map to Unknown.
                        if(Code >= 300 && Code < 400)
                        {
                            return (KSeFSessionState)Code;
                        }else
                            return KSeFSessionState.Unknown;
                }
            }
        }
    }
}
