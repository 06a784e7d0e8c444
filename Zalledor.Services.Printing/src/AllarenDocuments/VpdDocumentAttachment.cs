using System.Drawing.Printing;

namespace Zalledor.Services.Printing.AllarenDocuments
{
	/// <summary>
	/// Attachment.
	/// </summary>
	public class VpdDocumentAttachment
	{
		/// <summary>
		/// Gets title used as heading.
		/// </summary>
		public string Title { get; }

		/// <summary>
		/// Gets or sets additional header text.
		/// </summary>
		public string Header { get; set; }

		/// <summary>
		/// Gets or sets additional footer text.
		/// </summary>
		public string Footer { get; set; }

		/// <summary>
		/// Gets PDF/DOCX/RTF/TXT file path.
		/// </summary>
		public string File { get; }

		/// <summary>
		/// Gets value indicating whether first page of doc is printed.
		/// </summary>
		public bool PrintFirst { get; }

		/// <summary>
		/// Initialize new instance of <see cref="VpdDocumentAttachment"/> class.
		/// </summary>
		/// <param name="title"></param>
		/// <param name="file"></param>
		public VpdDocumentAttachment(string title, string file)
		{
			// PrintFirst stays false with this constructor. Only the three-argument overload sets
			// it.
			this.Title = title;
			this.File = file;
		}

		/// <summary>
		/// Initialize new instance of <see cref="VpdDocumentAttachment"/> class.
		/// </summary>
		/// <param name="title"></param>
		/// <param name="file"></param>
		/// <param name="printFirst"></param>
		public VpdDocumentAttachment(string title, string file, bool printFirst)
		{
			// Title and File can only be set here. No check rejects a null or missing file.
			Title = title;
			File = file;
			PrintFirst = printFirst;
		}
	}
}
