using System.Collections.Generic;
using System.Drawing.Printing;
using Zalledor.Services;
using Zalledor.Services.Printing.AllarenDocuments;

namespace Zalledor.Services.Printing.AllarenDocuments
{
	/// <summary/>
	public class VpdDocument
	{
		/// <summary/>
		public VpdSection PageHeader { get; } = new VpdSection();

		/// <summary/>
		public VpdSection PageFooter { get; } = new VpdSection();

		/// <summary/>
		public VpdSection DocumentHeader { get; } = new VpdSection();

		/// <summary/>
		public VpdSection DocumentFooter { get; } = new VpdSection();

		/// <summary/>
		public VpdSection Content { get; } = new VpdSection();

		/// <summary/>
		public List<VpdFlyElement> FlyElements { get; } = new List<VpdFlyElement>();

		/// <summary/>
		public List<VpdDocumentAttachment> Attachments { get; } = new List<VpdDocumentAttachment>();

		/// <summary/>
		public VpdStyle Style { get; } = new VpdStyle();

		/// <summary>
		/// Gets or sets page margins.
		/// </summary>
		public Margins PageMargin { get; set; }

		/// <summary>
		/// Gets or sets value indicating whether orintation is horizontal.
		/// </summary>
		public bool HorizontalOrientation { get; set; }

		/// <summary>
		/// Gets or sets value indicating whether page header is flipped.
		/// </summary>
		public bool FlipHeaders { get; set; }

		/// <summary>
		/// Gets or sets value indicating whether page footer is flipped.
		/// </summary>
		public bool FlipFooters { get; set; }

		/// <summary>
		/// Gets or sets value indicating whether document header is multipage.
		/// </summary>
		public bool AllowMultipageDocumentHeader { get; set; }

		/// <summary>
		/// Gets or sets value indicating whether document footer is multipage.
		/// </summary>
		public bool AllowMultipageDocumentFooter { get; set; }
	}
}
