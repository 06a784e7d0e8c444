/*
 * HTTP status codes the KSeF client recognizes, each with a Polish description attribute. Numeric
 * values equal the codes, so an integer status casts or parses straight to a member.
 */
using System.ComponentModel;

namespace Allaren.KSeF.Commons
{
    /// <summary>
    /// Parsing numeric text accepts any integer, so a code that is not listed here, such as 418,
    /// still yields a value, just not a named one.
    /// </summary>
    internal enum ResponseStatus
    {
        [Description("200 OK, Przetwarzanie żądania zakończone sukcesem")]
        OK = 200,

        [Description("201 CREATED, Przetwarzanie żądania zakończone sukcesem – utworzono nowy zasób po stronie serwera")]
        CREATED = 201,

        [Description("202 ACCEPTED, Przetwarzanie żądania zakończone sukcesem – zaakceptowano treść do dalszego przetwarzania")]
        ACCEPTED = 202,

        [Description("400 BAD REQUEST, Nieprawidłowe żądanie, ew. nie znaleziono danych na podstawie parametrów żądania")]
        BAD_REQUEST = 400,      //Bad Request

        [Description("401 UNAUTHORIZED, Nieautoryzowany dostęp")]
        UNAUTHORIZED = 401,     //Unauthorized

        [Description("404 NOT FOUND, Nie znaleziono żądanej treści")]
        NOT_FOUND = 404,        //Not Found

        [Description("404 TOO MANY , Nie znaleziono żądanej treści")]
        TOO_MANY_REQUESTS = 429,  //To Many requests

        [Description("500 INTERNAL SERVER ERROR, Wewnętrzny błąd Systemu")]
        INTERNAL_SERVER_ERROR = 500, //Internal server error
    }
}
