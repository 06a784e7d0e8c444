/*
 * Wraps one printable source, chosen by the static Create methods through private constructors: a
 * matrix printer builder, an XtraReport or a file path. Export, Print, ShowPreview and MergeWith
 * check the file case before the report case; the matrix case is when neither is set. The
 * m_ownReport and m_ownFile flags decide whether Dispose and MergeWith dispose the report or
 * delete the file. The static ForceWatermarkText is shared by all instances and is stamped onto
 * reports before export, report printing and preview.
 */
using System;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Collections.Generic;

using DevExpress.Pdf;
using DevExpress.XtraReports.UI;
using DevExpress.XtraRichEdit;
using DevExpress.XtraPrinting.Drawing;
using D = System.Diagnostics;
using Zalledor.Services.Printing.MatrixPrinter;

namespace Zalledor.Services.Printing
{
	/// <summary>
	/// Printable document.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class PrintDocument : IDisposable
	{
		/// <summary>
		/// Gets or sets watermark text for all prints.
		/// </summary>
		public static string ForceWatermarkText { get; set; }

		/// <summary>
		/// Used only when neither m_fileName nor m_report is set; MergeWith clears it whenever the
		/// result becomes a report or a file.
		/// </summary>
		private MatrixPrinterDocumentBuilder m_matrixDocument;
		private XtraReport m_report;
		/// <summary>
		/// When true, this instance disposes m_report in Dispose and when MergeWith replaces it
		/// with a file.
		/// </summary>
		private bool m_ownReport;
		private string m_fileName;
		/// <summary>
		/// When true, the file is deleted in Dispose and when MergeWith replaces it with the merged
		/// file.
		/// </summary>
		private bool m_ownFile;

		bool IsFile
		{
			get { return m_fileName != null; }
		}

		bool IsReport
		{
			get { return m_report != null; }
		}

		/// <summary>
		/// Gets or sets print document file.
		/// </summary>
		public string FileName
		{
			get { return m_fileName; }
		}

		private PrintDocument(MatrixPrinterDocumentBuilder document)
		{
			this.m_matrixDocument = document;
		}

		private PrintDocument(XtraReport report, bool ownReport)
		{
			this.m_report = report;
			this.m_ownReport = ownReport;
		}

		private PrintDocument(string fileName, bool ownFile)
		{
			this.m_fileName = fileName;
			this.m_ownFile = ownFile;
		}

		/// <summary>
		/// Export to file with format specification.
		/// </summary>
		/// <param name="exportFormat"></param>
		/// <param name="exportFileName"></param>
		public void Export(PrintDocumentExportFormat exportFormat, string exportFileName)
		{
			if (IsFile)
			{
				// The check compares exportFileName's extension, not exportFormat, and ignores
				// case. A.PDF exported to b.pdf is copied byte for byte whatever format was asked
				// for.
				var fileExtensionLower = Path.GetExtension(m_fileName)?.ToLower();

				// same format
				if (fileExtensionLower == Path.GetExtension(exportFileName)?.ToLower())
				{
					// file copying
					File.Copy(m_fileName, exportFileName, overwrite: true);
					return;
				}

				// convert RTF file to PDF/RTF/TXT
				if (fileExtensionLower == ".rtf" || fileExtensionLower == ".doc" || fileExtensionLower == ".docx")
				{
					using (var re = new RichEditDocumentServer())
					{
						re.LoadDocument(m_fileName);
						switch (exportFormat)
						{
							case PrintDocumentExportFormat.Pdf: re.ExportToPdf(exportFileName); break;
							case PrintDocumentExportFormat.Rtf: re.SaveDocument(exportFileName, DevExpress.XtraRichEdit.DocumentFormat.Rtf); break;
							case PrintDocumentExportFormat.Txt: re.SaveDocument(exportFileName, DevExpress.XtraRichEdit.DocumentFormat.PlainText); break;
							// The goto leaves the using block, so the server is disposed before
							// the exception is thrown.
							default: goto EXIT;
						}
					}
					return;
				}

				// convert PDF to PDF
				if (exportFormat == PrintDocumentExportFormat.Pdf)
				{
					// Reached for any other file type when Pdf is requested; a false result falls
					// through to the exception.
					var success = Office.PdfManagerInternal.ExportToPdf(m_fileName, exportFileName);
					if (success)
						return;
				}

				EXIT:
				throw new NotSupportedException(string.Format("Not supported export format ({0}).", exportFormat));
			}
			else
			{
				XtraReport report = m_report;
				if (!IsReport)
				{
					// A matrix document exported as Txt writes its raw Result text. Every other
					// format renders it through a temporary report.
					if (exportFormat == PrintDocumentExportFormat.Txt)
					{
						File.WriteAllText(exportFileName, m_matrixDocument.Result);
						return;
					}
					report = GetOrCreateReport();
				}
				try
				{
					// AddWatermark changes and regenerates this same report instance, so a wrapped
					// report keeps the watermark after export.
					report = AddWatermark(report);
					switch (exportFormat)
					{
						case PrintDocumentExportFormat.Pdf: report.ExportToPdf(exportFileName); break;
						case PrintDocumentExportFormat.Html: report.ExportToHtml(exportFileName); break;
						case PrintDocumentExportFormat.Rtf: report.ExportToRtf(exportFileName); break;
						case PrintDocumentExportFormat.Xlsx: report.ExportToXlsx(exportFileName); break;
						case PrintDocumentExportFormat.Txt: report.ExportToText(exportFileName); break;
						case PrintDocumentExportFormat.Png: report.ExportToImage(exportFileName); break;
						default: throw new NotSupportedException(string.Format("Not supported export format ({0}).", exportFormat));
					}
				}
				finally
				{
					// IsReport is still true for a wrapped report, so only the temporary report
					// built from a matrix document is disposed here.
					if (!IsReport)
						report.Dispose();
				}
			}
		}

		/// <summary>
		/// Print with print settings.
		/// </summary>
		/// <param name="settings"></param>
		/// <param name="scaleToFit"></param>
		public void Print(PrinterSettings settings, bool scaleToFit, bool useLegacyPrintingSystem)
		{
			// Order of cases: report, then matrix (sent to the printer as a raw string, with no
			// watermark), then file by extension.
			if (IsReport)
			{
				// print report
#pragma warning disable CS0612 // Type or member is obsolete
				m_report = AddWatermark(m_report);
				// use given printer settings
				DevExpress.XtraPrinting.PrintDocumentEventHandler startPrint = (s, e) => { e.PrintDocument.PrinterSettings = settings; };
				// Replaces the print document's settings with the caller's whole PrinterSettings,
				// not just the printer name. The handler is removed in finally so repeated Print
				// calls don't stack handlers.
				m_report.PrintingSystem.StartPrint += startPrint;
				try
				{
					m_report.Print(settings.PrinterName);
				}
				finally
				{
					m_report.PrintingSystem.StartPrint -= startPrint;
				}
#pragma warning restore CS0612 // Type or member is obsolete
			}
			else if (!IsFile)
			{
				// print matrix document
				RawPrinterHelperInternal.SendStringToPrinter(settings.PrinterName, m_matrixDocument.Result);
			}
			else
			{
				// print file with special behavior
				switch (Path.GetExtension(m_fileName)?.ToLower())
				{
					// PDFs are rendered page by page. Both .txt and every other extension are sent
					// raw to the printer.
					case ".pdf":
						PrintFilePdf(settings, m_fileName, scaleToFit, useLegacyPrintingSystem);
						break;
					case ".txt":
						PrintFileTxt(settings, m_fileName);
						break;
					default:
						// print other
						RawPrinterHelperInternal.SendFileToPrinter(settings.PrinterName, m_fileName);
						break;
				}
			}
		}

		/// <summary>
		/// Shows the document's pages in the report preview, from which they print or export; a
		/// file document has no report pages to show.
		/// </summary>
		public void ShowPreview()
		{
			if (IsFile)
				throw new NotSupportedException("A file document has no report preview.");
			// A matrix document gets a new report built for the preview.
			AddWatermark(GetOrCreateReport()).ShowPreviewDialog();
		}

		/// <summary>
		/// Merges other document into this document.
		/// </summary>
		/// <param name="other"></param>
		public void MergeWith(PrintDocument other)
		{
			AllarenGuard.ArgumentNotNull(other, nameof(other));

			// If either side is a file, the result is a file. Its extension comes from this
			// document's file when it has one, otherwise from the other's.
			if (IsFile || other.IsFile)
			{
				var formatFileName = IsFile ? m_fileName : other.m_fileName;
				var mergedFileName = AllarenPathHelper.GetTempFileName(Path.GetExtension(formatFileName));
				// Throws NotSupportedException for extensions other than pdf, html, rtf, xlsx, txt
				// and png (for example .docx) before anything is written.
				var exportFormat = GetFileExportFormat(formatFileName);
				// This side is a report or matrix document. It is exported into the file format,
				// then merged as this first, other second.
				if (!IsFile)
				{
					var exportedFileName = AllarenPathHelper.GetTempFileName(Path.GetExtension(formatFileName));
					try
					{
						Export(exportFormat, exportedFileName);
						MergeFiles(new[] { exportedFileName, other.m_fileName }, mergedFileName);
					}
					finally
					{
						// The temporary export is removed even when the export or the merge
						// throws.
						File.Delete(exportedFileName);
					}
				}
				else if (!other.IsFile)
				{
					var exportedFileName = AllarenPathHelper.GetTempFileName(Path.GetExtension(formatFileName));
					try
					{
						other.Export(exportFormat, exportedFileName);
						MergeFiles(new[] { m_fileName, exportedFileName }, mergedFileName);
					}
					finally
					{
						File.Delete(exportedFileName);
					}
				}
				else
				{
					// MergeFiles throws ArgumentException unless both files share one extension,
					// .pdf or .txt.
					MergeFiles(new[] { m_fileName, other.m_fileName }, mergedFileName);
				}
				// Deletion errors are swallowed so the merged file is still adopted.
				if (IsFile && m_ownFile)
				{
					try { File.Delete(m_fileName); }
					catch { }
				}
				if (m_ownReport)
					m_report?.Dispose();
				// This instance now owns the merged temporary file and drops its report and matrix
				// sources. The other document is left unchanged and is not disposed.
				m_fileName = mergedFileName;
				m_ownFile = true;
				m_report = null;
				m_ownReport = false;
				m_matrixDocument = null;
				return;
			}

			if (IsReport || other.IsReport)
			{
				// A matrix side becomes a report first. MergeReports builds a new report from both
				// page sets, which this instance then owns.
				m_report = XtraReportHelperInternal.MergeReports(new[] { GetOrCreateReport(), other.GetOrCreateReport() });
				m_ownReport = true;
				m_matrixDocument = null;
				return;
			}

			// Both are matrix documents, so the builders are merged in place.
			m_matrixDocument.MergeWith(other.m_matrixDocument);
		}

		XtraReport GetOrCreateReport()
		{
			if (IsReport)
			{
				return m_report;
			}
			else
			{
				// Each call builds a new report; the caller owns it.
				return MatrixPrinterDocumentHelper.CreateReport(m_matrixDocument);
			}
		}

		XtraReport AddWatermark(XtraReport report)
		{
			// With no forced text, the report is returned untouched.
			if (string.IsNullOrEmpty(ForceWatermarkText))
				return report;
			var watermark = new Watermark()
			{
				Text = ForceWatermarkText,
				TextTransparency = 120,
				ShowBehind = false,
			};
			report.Watermark.CopyFrom(watermark);
			report.DrawWatermark = true;
			// Pages are regenerated so the copied watermark settings appear in the output.
			report.CreateDocument();
			return report;
		}

		/// <summary/>
		public void Dispose()
		{
			m_matrixDocument = null;
			if (m_report != null)
			{
				if (m_ownReport)
					m_report.Dispose();
				m_report = null;
				// Runs only when a report was held, owned or not.
				GC.Collect();
			}
			if (m_fileName != null)
			{
				try
				{
					if (m_ownFile)
						File.Delete(m_fileName);
				}
				catch { }
				finally
				{
					// Cleared in finally, so a second Dispose neither deletes the file again nor
					// throws.
					m_fileName = null;
				}
			}
		}

		static void PrintFilePdf(PrinterSettings settings, string fileName, bool scaleToFit, bool useLegacyPrintingSystem)
		{
			var printSettings = new PdfPrinterSettings(settings);
			printSettings.ScaleMode = scaleToFit ? PdfPrintScaleMode.Fit : PdfPrintScaleMode.ActualSize;

			// Takes the resolution with the largest X, then the largest Y. First throws
			// InvalidOperationException when the printer reports no resolutions.
			PrinterResolution mx = settings.PrinterResolutions.OfType<PrinterResolution>().OrderByDescending(r => r.X).ThenByDescending(r => r.Y).First();
			// Capped at 600: 1200x600 gives 600, and 300x300 gives 300.
			int imx = Math.Min(600, Math.Max(mx.X, mx.Y));
			
			// Raises the processor's DPI to that value but never lowers it.
			printSettings.PrintingDpi = Math.Max(imx, printSettings.PrintingDpi);
			printSettings.EnableLegacyPrinting = useLegacyPrintingSystem;

			using (var processor = new PdfDocumentProcessor())
			{
				processor.LoadDocument(fileName);
				processor.Print(printSettings);
			}
		}

		static void PrintFileTxt(PrinterSettings settings, string fileName)
		{
			RawPrinterHelperInternal.SendFileToPrinter(settings.PrinterName, fileName);
		}

		#region Merging

		/// <summary>
		/// Merges files of the same type into destination file.
		/// </summary>
		/// <param name="files"></param>
		/// <param name="destinationFileName"></param>
		public static void MergeFiles(IList<string> files, string destinationFileName)
		{
			// A single file is copied without any extension check, so any type passes.
			if (files.Count == 1)
			{
				File.Copy(files[0], destinationFileName, overwrite: true);
				return;
			}
			// Extensions are lowercased, so .PDF and .pdf count as one type. The set is empty only
			// when the list is empty.
			var exts = new HashSet<string>(files.Select(x => Path.GetExtension(x)?.ToLower()));
			if (exts.Count > 1)
			{
				throw new ArgumentException("Not compatible files types.");
			}
			if (exts.Count == 0)
			{
				throw new ArgumentException("Unknown file extension.");
			}
			string ext = exts.First();
			switch (ext.ToLower())
			{
				case ".pdf": MergeFilesPdf(files, destinationFileName); break;
				case ".txt": MergeFilesTxt(files, destinationFileName); break;
				default: throw new ArgumentException("Extension " + ext + " not support merging.");
			}
		}

		static void MergeFilesPdf(IList<string> files, string destinationFileName)
		{
			using (var processor = new PdfDocumentProcessor())
			{
				// The first file is the base, and the rest are appended in list order.
				processor.LoadDocument(files[0]);
				for (int i = 1; i < files.Count; i++)
				{
					processor.AppendDocument(files[i]);
				}
				processor.SaveDocument(destinationFileName, true);
			}
		}

		static void MergeFilesTxt(IList<string> files, string destinationFileName)
		{
			using (var destinationStream = File.Create(destinationFileName))
			{
				for (int i = 0; i < files.Count; i++)
				{
					// One separator byte goes between consecutive files, none before the first or
					// after the last; three files get two.
					if (i > 0)
					{
						destinationStream.Write(new[] { (byte)12 }, 0, 1);
					}
					using (var fileStream = File.OpenRead(files[i]))
					{
						fileStream.CopyTo(destinationStream);
					}
				}
			}
		}

		#endregion Merging

		#region CreateDocument

		/// <summary/>
		public static PrintDocument CreateMatrixPrinterDocument(MatrixPrinterDocumentBuilder builder)
		{
			AllarenGuard.ArgumentNotNull(builder, nameof(builder));

			return new PrintDocument(builder);
		}

		/// <summary/>
		public static PrintDocument CreateAllarenDocument(AllarenDocuments.VpdDocument allarenDocument)
		{
			// The generated report is owned by the returned document.
			var generator = new AllarenDocuments.VpdDocumentReportGenerator();
			var report = generator.CreateReport(allarenDocument);
			return CreateReportDocument(report, ownReport: true);
		}

		/// <summary/>
		public static PrintDocument CreateAllarenDocument(IList<AllarenDocuments.VpdDocument> allarenDocuments)
		{
			var generator = new AllarenDocuments.VpdDocumentReportGenerator();
			var reports = allarenDocuments.Select(x => generator.CreateReport(x)).ToList();
			// With one document, MergeReports returns that report itself. With none, it returns
			// null, which CreateReportDocument passes to the null guard.
			return CreateReportDocument(reports);
		}

		/// <summary/>
		public static PrintDocument CreateFileDocument(string fileName, bool ownFile = false)
		{
			// ownFile defaults to false, so a caller's file survives Dispose.
			return new PrintDocument(fileName, ownFile);
		}

		/// <summary/>
		public static PrintDocument CreateXtraReportDocument(object report, bool ownReport)
		{
			var xtraReport = report as XtraReport;
			if (!(report is XtraReport))
				throw new ArgumentException("Argument is not type of " + typeof(XtraReport) + ".", nameof(report));
			return CreateReportDocument(xtraReport, ownReport);
		}

		static PrintDocument CreateReportDocument(IList<XtraReport> reports)
		{
			AllarenGuard.ArgumentNotNullWithNotNullItems(reports, nameof(reports));

			// The merged result, or the single input report, passes to the document as an owned
			// report.
			var result = XtraReportHelperInternal.MergeReports(reports);
			return CreateReportDocument(result, ownReport: true);
		}

		static PrintDocument CreateReportDocument(XtraReport report, bool ownReport)
		{
			AllarenGuard.ArgumentNotNull(report, nameof(report));

			return new PrintDocument(report, ownReport);
		}


		/// <summary>
		/// Gives the extension for each export format. GetFileExportFormat maps those extensions
		/// back and throws for any other.
		/// </summary>
		internal static string GetExportFileNameExtension(PrintDocumentExportFormat exportFormat)
		{
			switch (exportFormat)
			{
				case PrintDocumentExportFormat.Pdf: return ".pdf";
				case PrintDocumentExportFormat.Html: return ".html";
				case PrintDocumentExportFormat.Rtf: return ".rtf";
				case PrintDocumentExportFormat.Xlsx: return ".xlsx";
				case PrintDocumentExportFormat.Txt: return ".txt";
				case PrintDocumentExportFormat.Png: return ".png";
				default: throw new NotSupportedException($"Not supported export format ({exportFormat}).");
			}
		}

		internal static PrintDocumentExportFormat GetFileExportFormat(string fileName)
		{
			switch (Path.GetExtension(fileName)?.ToLower())
			{
				case ".pdf": return PrintDocumentExportFormat.Pdf;
				case ".html": return PrintDocumentExportFormat.Html;
				case ".rtf": return PrintDocumentExportFormat.Rtf;
				case ".xlsx": return PrintDocumentExportFormat.Xlsx;
				case ".txt": return PrintDocumentExportFormat.Txt;
				case ".png": return PrintDocumentExportFormat.Png;
				default: throw new NotSupportedException("Unknown export format.");
			}
		}

		#endregion CreateDocument
	}
}
