using System.Collections.Generic;

namespace FenraNix.DB
{
    /// <summary>
    /// The connection behind links; the bag keeps values for as long as the connection is open.
    /// </summary>
    public interface IDbLinkContext
    {
        IDictionary<string, object> Bag { get; }
        IDbLinkProvider Provider { get; }
        DbLinkTransactionContext TransactionContext { get; }
    }
}
