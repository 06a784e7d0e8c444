/*
 * Bank format contracts. The aggregated exporter returns an exception array from each domestic or
 * foreign export call. The GUID-tagged main interface names its format, holds a client
 * certificate, lists client and server certificates, imports history and balance, and creates the
 * helpers used for status checks and export.
 */
using System;
using System.Collections.Generic;

namespace Zalledor.Data.Scripts.Interfaces.HomeBanking {
	using Params;
	using Ret;
	using Zalledor.Security.Certificates;
	using Zalledor.Data.Scripts.Interfaces.HomeBanking.Helpers;
	using System.Runtime.InteropServices;

	public interface IHomeBankigExportAggregated {
		Exception[] PerformExportDomestic(Singles.HBSingleOutTransfer[] transfer);
		Exception[] PerformExportForeign(Singles.HBSingleOutTransfer[] transfer);
	}

	[Guid("75DF22FD-17C2-4B5C-9157-8A374F1A9989")]
	public interface IHomeBanking {
		string FormatName { get; }

		ICertificate ClientCertificate { get; set; }
		IEnumerable<ICertificate> GetAvailableClientCertificates();
		IEnumerable<ICertificate> GetAvailableServerCertificates();

		bool ImportAccountHistory(OperationListParams prms, HBImportHelper importHelper);
		AccountBalanceRet ImportAccountBalance(GetBalanceParams prms);

		HBStatusHelper GetStatusHelper();
		void PerformCheckStatus(HBStatusHelper h);

		HBExportHelper GetExportHelper();
		void PerformExport(HBExportHelper eh);
	}
}
