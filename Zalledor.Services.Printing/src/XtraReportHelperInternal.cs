using System;
using System.Linq;
using System.Collections.Generic;

using DevExpress.XtraReports.UI;

namespace Zalledor.Services.Printing
{
	/// <summary>
	/// Helper for reports.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public static class XtraReportHelperInternal
	{
		/// <summary>
		/// Creates XtraReport from data sources.
		/// </summary>
		/// <param name="dataSources"></param>
		/// <param name="templateFilePath"></param>
		/// <returns></returns>
		public static object CreateReport(IEnumerable<object> dataSources, string templateFilePath)
		{
			return CreateReport(dataSources, templateFilePath, copies: 1);
		}

		/// <summary>
		/// Creates XtraReport from data sources.
		/// </summary>
		/// <param name="dataSources"></param>
		/// <param name="templateFilePath"></param>
		/// <param name="copies"></param>
		/// <returns></returns>
		public static object CreateReport(IEnumerable<object> dataSources, string templateFilePath, int copies)
		{
			List<XtraReport> alreadyCreatedReports = new List<XtraReport>();
			foreach (var dataSource in dataSources)
			{
				// Null data sources are skipped. With copies of zero or less, or no usable
				// sources, the result is null.
				if (dataSource != null)
				{
					for (int i = 0; i < copies; i++)
					{
						XtraReport report = new XtraReport();
						report.LoadLayout(templateFilePath);
						report.DataSource = dataSource;
						report.CreateDocument();
						alreadyCreatedReports.Add(report);
					}
				}
			}
			return MergeReports(alreadyCreatedReports);
		}

		/// <summary>
		/// Merge reports
		/// </summary>
		/// <param name="reports"></param>
		/// <returns></returns>
		internal static XtraReport MergeReports(IList<XtraReport> reports)
		{
			// No reports gives null. A single report is returned as the same instance, not a copy.
			if (reports.Count <= 1)
			{
				return reports.FirstOrDefault();
			}
			var resultReport = new XtraReport();
			// Builds an empty document so that ModifyDocument has a page collection to rewrite.
			resultReport.CreateDocument(false);
			// Page numbers restart for each source report instead of running across the merged
			// document.
			resultReport.PrintingSystem.ContinuousPageNumbering = false;
			resultReport.ModifyDocument(x =>
			{
				// Clears any pages the empty build produced before the source pages are appended.
				while (x.PageCount > 0)
					x.RemovePageAt(0);
				foreach (var r in reports)
					x.AddPages(r.Pages);
			});
			return resultReport;
		}
	}
}
