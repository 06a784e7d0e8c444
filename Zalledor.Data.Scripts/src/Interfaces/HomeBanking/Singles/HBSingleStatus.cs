/*
 * Read-only status record: a transaction status code plus the text and exception fields reported
 * with it.
 */
using System;

namespace Zalledor.Data.Scripts.Interfaces.HomeBanking.Singles
{
    public interface HBSingleStatus
    {
        eTransactionStatus TransactionStatus { get; }
        string Opis { get; }
        string Kod { get; }
        Exception Exception { get; }

    }
}
