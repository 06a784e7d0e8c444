/*
 * Holds the outgoing transfers queued for an export run, and writes the finished text lines either
 * to a stream the caller supplies or to a file. A caller gets a transfer from CreateOutTransfer,
 * which fills it through the inherited Initializer, and then queues it with AddToOutput. The
 * exporters read Transfers, build lines, pass them to WriteLines and update each transfer's
 * Status, which GetStatusByIDPlatnosci later reports. HBSingleOutTransferImpl is the plain
 * property bag that these steps share.
 */
using Zalledor.Data.Scripts.Interfaces.HomeBanking.Singles;
using System;

using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Zalledor.Data.Scripts.Interfaces.HomeBanking.Helpers;


namespace Zalledor.Scripts.SimpleHomeBankingPlugin.Helpers
{
    /// <summary>
    /// Collects the transfers to export; the plugin's PerformExport writes them to OutputStream
    /// when one is given, else to OutFileFileName, and then flags each one as exported.
    /// </summary>
    internal class HBExportHelperImpl : HBExportHelper, IHBExportHelperViaFile, IHBExportHelperViaStream
    {
        public HBExportHelperImpl()
        {
            _Transfers = new List<HBSingleOutTransferImpl>();
        }

        List<HBSingleOutTransferImpl> _Transfers;

        public IEnumerable<HBSingleOutTransferImpl> Transfers
        {
            get
            {
                return _Transfers;
            }
        }

        public override bool AddToOutput(Zalledor.Data.Scripts.Interfaces.HomeBanking.Singles.HBSingleOutTransfer outTransfer)
        {
            // Transfers made by CreateOutTransfer already have this type. No duplicate check is
            // made, so a transfer added twice is written twice, and the result is true in every
            // case.
            _Transfers.Add(outTransfer as HBSingleOutTransferImpl);
            return true;
        }

        public override HBSingleOutTransfer CreateOutTransfer(int IDPlatnosci)
        {
            // Without an Initializer no transfer can be filled, so null is returned. A created
            // transfer is not queued until AddToOutput is called.
            if (this.Initializer == null)
                return null;

            var ret = new HBSingleOutTransferImpl();
            ret.IDPlatnosci = IDPlatnosci;

            // IDPlatnosci is set before the call so the initializer can see it. A false result
            // discards the transfer and yields null.
            if (!this.Initializer.InitByIDPlatnosci(ret, IDPlatnosci))
                return null;

            return ret;
        }

        public override HBSingleOutTransfer CreateOutTransfer()
        {
            if (this.Initializer == null)
                return null;

            var ret = new HBSingleOutTransferImpl();

            if (!this.Initializer.Init(ret))
                return null;

            return ret;
        }

        public override Exception GetExceptionByIDPlatnosci( int IDPlatnosci)
        {
            return null;
        }

        /// <summary>
        /// Takes the first queued transfer with that ID. Its status reads eOS_Reday_To_ExportToFile
        /// until an export sets eOS_Exported_To_File.
        /// </summary>
        public override eOutStatus GetStatusByIDPlatnosci(int IDPlatnosci)
        {
            // A payment with no transfer added here cannot be exported by this helper.
            return _Transfers.FirstOrDefault(x => x.ContainsPlatnosc(IDPlatnosci))?.Status ?? eOutStatus.Error;
        }

        public string OutFileFileName { get; set; }

        public Stream OutputStream { get; set; }

        /// <summary>
        /// With no OutputStream the lines go to OutFileFileName through File.WriteAllLines, which
        /// creates or overwrites the file. In both paths each line ends with Environment.NewLine.
        /// </summary>
        internal void WriteLines(IEnumerable<string> lines)
        {
            if (OutputStream == null)
            {
                File.WriteAllLines(OutFileFileName, lines);
                return;
            }

            // Writes UTF-8 without a byte order mark. leaveOpen is true, so disposing the writer
            // flushes it but leaves the caller's stream open for the caller to close.
            using (var writer = new StreamWriter(OutputStream, new UTF8Encoding(false), 1024, true))
            {
                foreach (var line in lines)
                    writer.WriteLine(line);
            }
        }
    }

    internal class HBSingleOutTransferImpl : HBSingleOutTransfer
    {
        eOutStatus _OutStatus;

        public HBSingleOutTransferImpl()
        {
            _OutStatus = eOutStatus.eOS_Reday_To_ExportToFile;
            // -1 marks a transfer with no payment ID. The parameterless CreateOutTransfer leaves
            // it at -1 unless the initializer sets it.
            this.IDPlatnosci = -1;
        }

        public int IDPlatnosci { get;set;}

        public bool ContainsPlatnosc(int IDPlatnosci)
        {
            return this.IDPlatnosci == IDPlatnosci;
        }

        public string Currency { get; set; }

        public string Description { get; set; }

        public string DestBankAccountIBAN { get; set; }

        public string DestBankCountry { get; set; }

        public string DestBankSWIFT { get; set; }

        public string DestFirmaAddress { get; set; }

        public string DestFirmaCity { get; set; }

        public string DestFirmaCountry { get; set; }

        public string DestFirmaName { get; set; }

        public string DestFirmaPostalCode { get; set; }

        public int IDKlienta { get; set; }

        public bool IsForeignTransfer { get; set; }

        public bool IsSplitPayment { get; set; }

        public string Key { get; set; }

        public Internal.Enums.eListKtoPlaci KtoPlaci { get; set; }

        public DateTime ProposedDate { get; set; }

        public string ReferencjeKlienta { get; set; }

        public string SourceBankAccountIBAN { get; set; }

        public string SourceBankSWIFT { get; set; }

        public string SourceFirmaAddress { get; set; }

        public string SourceFirmaCity { get; set; }

        public string SourceFirmaName { get; set; }

        public string SourceFirmaPostalCode { get; set; }

        public eOutStatus Status
        {
            get
            {
                return _OutStatus;
            }
            set
            {
                _OutStatus = value;
            }
        }

        public decimal Value { get; set; }

        public decimal ValueInDefaultCurrency { get; set; }
    }
}
