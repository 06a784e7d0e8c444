/*
 * Describes the JSON body of a synchronous invoice query; the range criteria subtype sends its
 * type and dates, while its paging values stay out of the body.
 */
using Newtonsoft.Json;
using System;

namespace Allaren.KSeF.QueryInvoiceSync 
{
    public class QueryCriteriaInovoiceType
    {
        /// <summary>
        /// Get-only with no initializer, so the base criteria serialize type as null; subclasses
        /// supply it by overriding.
        /// </summary>
        public virtual string type { get; }
        public string subjectType { get; set; }
    }

    public class QueryInvoiceSyncRequest
    {
        public QueryCriteriaInovoiceType queryCriteria { get; set; } = new QueryCriteriaInovoiceType();
    }

    public class QueryCriteriaInvoiceRangeType : QueryCriteriaInovoiceType
    {
        public QueryCriteriaInvoiceRangeType()
        {
            Limit = 100;
            Offset = 0;
        }

        public override string type => "range";

        [JsonIgnore] public int Offset { get; set; }
        [JsonIgnore] public int Limit { get; set; }

        public DateTimeOffset invoicingDateFrom { get; set; }
        public DateTimeOffset invoicingDateTo { get; set; }
    }

    public class Querycriteria
    {
        public string subjectType { get; set; }
        public DateTimeOffset invoicingDateFrom { get; set; }
        public DateTimeOffset invoicingDateTo { get; set; }
    }
}
