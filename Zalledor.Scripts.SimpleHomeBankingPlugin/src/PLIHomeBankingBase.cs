/*
 * Turns queued transfers into comma-separated lines with a fixed field layout, one line per
 * transfer, and writes them through the export helper. GenerateLine uses Podziel and SafeSubstring
 * to cut names and descriptions into segments of at most 35 characters joined by '|'. The two
 * concrete formats differ only in their reported name and in whether mayAddField16 appends the
 * client reference as a sixteenth field.
 */
using Zalledor.Data.Scripts.Interfaces.HomeBanking;
using Zalledor.Data.Scripts.Interfaces.HomeBanking.Helpers;
using Zalledor.Data.Scripts.Interfaces.HomeBanking.Params;
using Zalledor.Data.Scripts.Interfaces.HomeBanking.Ret;
using Zalledor.Data.Scripts.Interfaces.HomeBanking.Singles;
using Zalledor.Scripts.SimpleHomeBankingPlugin.Helpers;
using Zalledor.Security.Certificates;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace Zalledor.Scripts.SimpleHomeBankingPlugin
{
    public abstract class PLIHomeBankingBase : IHomeBanking
    {
        public abstract string FormatName { get; }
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

        public string Escape(string s)
        {
            var rep = s.Replace("\"", "");
            return string.Format("\"{0}\"", rep);
        }

        /// <summary>
        /// Returns up to count characters from start, clipped at the end of the string. For
        /// example, SafeSubstring("ABCDE", 3, 5) gives "DE", and a start of 5 or more gives an
        /// empty string.
        /// </summary>
        public static string SafeSubstring(string s, int start, int count)
        {
            if (start >= s.Length)
                return "";

            return s.Substring(start, Math.Min(count, s.Length - start));
        }

        /// <summary>
        /// Always yields exactly maxlines segments joined by '|'. Commas become spaces and double
        /// quotes become ')', so the text cannot break the comma-separated, quoted field it ends up
        /// in.
        /// </summary>
        public string Podziel(string s, int maxlines)
        {
            s = s.Replace(",", " ");
            s = s.Replace("\"", ")");

            var arr = s.Split('|').ToList();

            // When the text has explicit '|' breaks, the first maxlines pieces are kept and each
            // is cut to 35 characters. Otherwise the text is chopped into consecutive 35-character
            // chunks, so an 80-character name with maxlines 4 becomes chunks of 35, 35, 10 and 0
            // characters.
            if (arr.Count() > 1)
            {
                arr = arr.Take(maxlines).Select(x => SafeSubstring(x, 0, 35)).ToList();
            }
            else
            {
                arr.RemoveAll(x => true);

                for (int i = 0; i < maxlines; i++)
                {

                    arr.Add(SafeSubstring(s, i * 35, 35));
                }


            }

            while (arr.Count() < maxlines) arr.Add("");

            return string.Join("|", arr);
        }

        /// <summary>
        /// Every string property read here must be non-null, because each is used without a null
        /// check. The line has 15 fields, or 16 when mayAddField16 returns true.
        /// </summary>
        string GenerateLine(HBSingleOutTransferImpl t)
        {
            var ret = new List<string>();
            ret.Add("110");
            ret.Add(string.Format("{0:D4}{1:D2}{2:D2}",
                t.ProposedDate.Year,
                t.ProposedDate.Month,
                t.ProposedDate.Day
                ));

            // The amount is written in hundredths, so 12.34 becomes 1234. Convert.ToInt32 rounds a
            // half to the nearest even value and throws OverflowException above int.MaxValue.
            ret.Add(string.Format("{0}", Convert.ToInt32(t.Value * 100)));

            // A 26-character account keeps characters 3 to 10, and a 28-character one keeps
            // characters 5 to 12, which are the same positions once a two-character prefix is
            // allowed for. Any other length leaves the field empty.
            switch (t.SourceBankAccountIBAN.Count())
            {
                case 26:
                    ret.Add(t.SourceBankAccountIBAN.Substring(2, 8));
                    break;
                case 28:
                    ret.Add(t.SourceBankAccountIBAN.Substring(4, 8));
                    break;
                default:
                    ret.Add("");
                    break;
            }
            ret.Add("0");

            ret.Add(string.Format("\"{0}\"", t.SourceBankAccountIBAN));
            ret.Add(string.Format("\"{0}\"", t.DestBankAccountIBAN));

            ret.Add(string.Format("\"{0}\"", Podziel( t.SourceFirmaName, 4 )));
            ret.Add(string.Format("\"{0}|{1}|{2}\"", Podziel( t.DestFirmaName, 2 ), 
                SafeSubstring(t.DestFirmaAddress, 0, 35),
                SafeSubstring(t.DestFirmaPostalCode, 0, 35)));
            ret.Add("0");

            switch (t.DestBankAccountIBAN.Count())
            {
                case 26:
                    ret.Add(t.DestBankAccountIBAN.Substring(2, 8));
                    break;
                case 28:
                    ret.Add(t.DestBankAccountIBAN.Substring(4, 8));
                    break;
                default:
                    ret.Add("");
                    break;
            }
            // Each "#0#" in the description becomes a '|' break, so Podziel treats it as a segment
            // boundary instead of chunking by length.
            ret.Add(string.Format("\"{0}\"", Podziel(string.Join("|",t.Description.Split(new string[] { "#0#" }, StringSplitOptions.None)), 4)));
            ret.Add("\"\"");
            ret.Add("\"\"");

            ret.Add("\"51\"");
            if (mayAddField16())
                ret.Add(string.Format("\"{0}\"", t.ReferencjeKlienta));

            // Removing carriage returns and line feeds keeps each transfer on exactly one output
            // line.
            return string.Join(",", ret).Replace("\r", "").Replace("\n", "");
        }

        protected virtual bool mayAddField16()
        {
            return false;
        }

        /// <summary>
        /// Only a helper from GetExportHelper is accepted. All lines are built and written before
        /// any status changes, so an exception from GenerateLine or WriteLines leaves every
        /// transfer unflagged. Marking in the database needs a non-null Initializer.
        /// </summary>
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
                lines.Add(GenerateLine(t));
            }

            exportHlp.WriteLines(lines);

            foreach (var t in exportHlp.Transfers)
            {
                t.Status = eOutStatus.eOS_Exported_To_File;
                if (exportHlp.AllowMarkingPayments)
                    exportHlp.Initializer.MarkAsExportedInDatabase(t, t.IDPlatnosci, null);
            }

        }
    }


    [HomeBankingExport]
    [Guid("7331A16E-4721-41CE-8250-3293C1BBF78B")]
    class PLI15HomeBanking : PLIHomeBankingBase
    {
        public override string FormatName
        {
            get
            {
                return "Elixir PLI (15 pól)";
            }
        }
    }

    [HomeBankingExport]
    [Guid("7331A16E-4721-41CE-8250-3293C1BBF78C")]
    class PLI16HomeBanking : PLIHomeBankingBase
    {
        public override string FormatName
        {
            get
            {
                return "Elixir PLI (16 pól)";
            }
        }

        /// <summary>
        /// Makes GenerateLine append the quoted ReferencjeKlienta as the sixteenth field.
        /// </summary>
        protected override bool mayAddField16()
        {
            return true;
        }
    }


}
