/*
 * Categories of KSeF client failure. Members take implicit values from zero in declaration order,
 * so inserting one in the middle renumbers every member after it.
 */
namespace Allaren.KSeF.Library
{
    public enum KSeFExceptionKind {
        NotAuthorized,

        AuthorizationError,

        CommunicationError,

        DocumentProcessingRejected,

        BadProcessingToken,

        SerializationError,

        HttpResponseStatusNotExpected,

        ContentIsEmpty,

        InteractiveSessionClosed,

        DataErrorFromServer,

        NotAuthorizedDuringGetInvoicesList,
        TooManyRequests

    }
}
