/*
 * Data shapes for the JSON body returned by the synchronous invoice query. The property names
 * mirror the JSON field names, so the objects can be filled directly from the response text. The
 * top-level object holds paging information and an array of invoice headers. Each header nests its
 * amounts, a file hash, and several groups of parties. The sibling classes with a numeric suffix
 * hold fewer fields than their unsuffixed counterparts: the identifier classes keep only type, and
 * the name classes keep only tradeName and type.
 */
namespace Allaren.KSeF.QueryInvoiceSync
{
    /// <summary>
    /// One page of query results, with the paging values that go with it.
    /// </summary>
    public class QueryInovoiceSyncResponse
    {
        /// <summary>
        /// Stays null if the response has no invoiceHeaderList field.
        /// </summary>
        public Invoiceheaderlist[] invoiceHeaderList { get; set; }
        /// <summary>
        /// Count of elements in this response, as reported by the server.
        /// </summary>
        public int numberOfElements { get; set; }
        public int pageOffset { get; set; }
        public int pageSize { get; set; }
        public string referenceNumber { get; set; }
        public System.DateTime timestamp { get; set; }
    }

    public class Invoiceheaderlist
    {
        /// <summary>
        /// Parsed into a DateTime, unlike invoicingDate below, which is kept as raw text.
        /// </summary>
        public System.DateTime acquisitionTimestamp { get; set; }
        public string currency { get; set; }
        /// <summary>
        /// The amounts use decimal, so values such as 123.45 keep their exact decimal digits with
        /// no binary rounding.
        /// </summary>
        public decimal gross { get; set; }

        public Invoicehash invoiceHash { get; set; }
        public string invoiceReferenceNumber { get; set; }
        /// <summary>
        /// Kept as the raw string, with no date parsing.
        /// </summary>
        public string invoicingDate { get; set; }
        public string ksefReferenceNumber { get; set; }
        public decimal net { get; set; }
        public Subjectby subjectBy { get; set; }
        public Subjectbyk subjectByK { get; set; }
        public Subjectto subjectTo { get; set; }
        public Subjecttoklist[] subjectToKList { get; set; }
        public Subjectsauthorizedlist[] subjectsAuthorizedList { get; set; }
        public Subjectsotherlist[] subjectsOtherList { get; set; }
        public decimal vat { get; set; }
    }

    /// <summary>
    /// Size and hash of the invoice file.
    /// </summary>
    public class Invoicehash
    {
        public int fileSize { get; set; }
        public Hashsha hashSHA { get; set; }
    }

    /// <summary>
    /// The value is kept as text; algorithm and encoding tell how it was produced and written.
    /// </summary>
    public class Hashsha
    {
        public string algorithm { get; set; }
        public string encoding { get; set; }
        public string value { get; set; }
    }

    public class Subjectby
    {
        public Issuedbyidentifier issuedByIdentifier { get; set; }
        public Issuedbyname issuedByName { get; set; }
    }

    public class Issuedbyidentifier
    {
        public string type { get; set; }
        public string identifier { get; set; }
    }

    public class Issuedbyname
    {
        public string tradeName { get; set; }
        public string type { get; set; }
        public string fullName { get; set; }
    }

    /// <summary>
    /// Uses the numbered identifier and name classes, so only type and tradeName are captured here,
    /// with no identifier or fullName.
    /// </summary>
    public class Subjectbyk
    {
        public Issuedbyidentifier1 issuedByIdentifier { get; set; }
        public Issuedbyname1 issuedByName { get; set; }
    }

    /// <summary>
    /// Only type is kept; other identifier fields in this part of the JSON are not mapped.
    /// </summary>
    public class Issuedbyidentifier1
    {
        public string type { get; set; }
    }

    public class Issuedbyname1
    {
        public string tradeName { get; set; }
        public string type { get; set; }
    }

    public class Subjectto
    {
        public Issuedtoidentifier issuedToIdentifier { get; set; }
        public Issuedtoname issuedToName { get; set; }
    }

    public class Issuedtoidentifier
    {
        public string type { get; set; }
        public string identifier { get; set; }
    }

    public class Issuedtoname
    {
        public string tradeName { get; set; }
        public string type { get; set; }
        public string fullName { get; set; }
    }

    public class Subjecttoklist
    {
        public Issuedtoidentifier1 issuedToIdentifier { get; set; }
        public Issuedtoname1 issuedToName { get; set; }
    }

    public class Issuedtoidentifier1
    {
        public string type { get; set; }
    }

    public class Issuedtoname1
    {
        public string tradeName { get; set; }
        public string type { get; set; }
    }

    /// <summary>
    /// Has the same reduced party shape, plus the kind of authorization as text.
    /// </summary>
    public class Subjectsauthorizedlist
    {
        public Issuedtoidentifier2 issuedToIdentifier { get; set; }
        public Issuedtoname2 issuedToName { get; set; }
        public string subjectAuthorizedType { get; set; }
    }

    public class Issuedtoidentifier2
    {
        public string type { get; set; }
    }

    public class Issuedtoname2
    {
        public string tradeName { get; set; }
        public string type { get; set; }
    }

    /// <summary>
    /// Has the same reduced party shape, plus the kind of the other subject as text.
    /// </summary>
    public class Subjectsotherlist
    {
        public Issuedtoidentifier3 issuedToIdentifier { get; set; }
        public Issuedtoname3 issuedToName { get; set; }
        public string subjectOtherType { get; set; }
    }

    public class Issuedtoidentifier3
    {
        public string type { get; set; }
    }

    public class Issuedtoname3
    {
        public string tradeName { get; set; }
        public string type { get; set; }
    }
}
