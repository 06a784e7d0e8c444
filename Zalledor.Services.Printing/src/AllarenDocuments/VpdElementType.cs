namespace Zalledor.Services.Printing.AllarenDocuments
{
	/// <summary>
	/// Kind of a VPD element (table cell or fly element).
	/// </summary>
	public enum VpdElementType
	{
		/// <summary>Plain text.</summary>
		String,
		/// <summary>VPD's name of plain text (the column sizing reads it); the same kind as <see cref="String"/>.</summary>
		Value = String,
		/// <summary>HTML text.</summary>
		Html,
		/// <summary>HTML file; the element's value is the file path.</summary>
		HtmlFile,
		/// <summary>Bar code; the element's kind names its type, orientation and size.</summary>
		BarCode,
		/// <summary>Picture.</summary>
		Image,
		/// <summary>Inner table of a cell.</summary>
		Table,
	}
}
