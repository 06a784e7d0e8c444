namespace Zalledor.Services.Printing
{
	/// <summary>
	/// File format of <see cref="PrintDocument.Export"/>.
	/// </summary>
	public enum PrintDocumentExportFormat
	{
		Pdf,
		Html,
		Rtf,
		Xlsx,
		Txt,
		Png,
	}
}
