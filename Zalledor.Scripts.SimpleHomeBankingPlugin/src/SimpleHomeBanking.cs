/*
 * Exports queued transfers as one line each, made of six quoted, comma-separated fields: source
 * account, destination account, amount, currency, description and proposed date. Like the PLI
 * exporters, it accepts only the helper returned by its own GetExportHelper. It writes every line
 * first, then flags each transfer as exported and marks it in the database when the helper allows.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Zalledor.Data.Scripts.Interfaces.HomeBanking;
using Zalledor.Data.Scripts.Interfaces.HomeBanking.Ret;
using Zalledor.Data.Scripts.Interfaces.HomeBanking.Params;
using Zalledor.Data.Scripts.Interfaces.HomeBanking.Helpers;
using Zalledor.Security.Certificates;
using Zalledor.Scripts.SimpleHomeBankingPlugin.Helpers;
using System.IO;

namespace Zalledor.Scripts.SimpleHomeBankingPlugin
{
    [HomeBankingExport]
    [Guid("B04B5A05-95BD-40F0-AC91-857BC063B597")]
    public class SimpleHomeBanking : IHomeBanking
    {
        public ICertificate ClientCertificate
        {
            get
            {
                return null;
            }

            set
            {
                
            }
        }

        public IEnumerable<ICertificate> GetAvailableClientCertificates()
        {
            return null;
        }

        public IEnumerable<ICertificate> GetAvailableServerCertificates()
        {
            return null;
        }

        public HBExportHelper GetExportHelper()
        {
            return new HBExportHelperImpl();
        }

        public HBStatusHelper GetStatusHelper()
        {
            return null;
        }

        public AccountBalanceRet ImportAccountBalance(GetBalanceParams prms)
        {
            throw new NotImplementedException();
        }

        public bool ImportAccountHistory(OperationListParams prms, HBImportHelper importHelper)
        {
            throw new NotImplementedException();
        }

        public void PerformCheckStatus(HBStatusHelper h)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Strips every double quote and wraps the result in quotes, so a comma inside a value
        /// stays within its field; for input a"b,c it returns ab,c inside quotes. A null argument
        /// throws, so each exported text value must be non-null.
        /// </summary>
        public string Escape(string s)
        {
            var rep = s.Replace("\"", "");
            return string.Format("\"{0}\"", rep);
        }

        public void PerformExport(HBExportHelper eh)
        {
            var exportHlp = eh as HBExportHelperImpl;

            if (exportHlp == null)
            {
                throw new ArgumentException("Nie podano HBExportHelper");
            }

            var lines = new List<string>();

            foreach (var t in exportHlp.Transfers)
            {

                var moreFields = new List<string>();

                moreFields.Add(Escape(t.SourceBankAccountIBAN));
                moreFields.Add(Escape(t.DestBankAccountIBAN));
                // Value.ToString and ToShortDateString follow the current culture, so the decimal
                // separator and the date layout depend on the machine's settings.
                moreFields.Add(Escape(t.Value.ToString()));
                moreFields.Add(Escape(t.Currency));
                moreFields.Add(Escape(t.Description));
                moreFields.Add(Escape(t.ProposedDate.ToShortDateString()));

                lines.Add(string.Join(",", moreFields));


            }


            exportHlp.WriteLines(lines);

            // Status is set only after WriteLines returns, so a failed write leaves every transfer
            // at its initial status.
            foreach (var t in exportHlp.Transfers)
            {
                t.Status = Data.Scripts.Interfaces.HomeBanking.Singles.eOutStatus.eOS_Exported_To_File;
                if (exportHlp.AllowMarkingPayments)
                    exportHlp.Initializer.MarkAsExportedInDatabase(t, t.IDPlatnosci, null);
            }

        }

        public string FormatName
        {
            get
            {
                return "Simple Home Banking";
            }
        }
    }
}
