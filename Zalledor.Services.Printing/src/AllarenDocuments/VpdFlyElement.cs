using System.Drawing;
using System.Drawing.Printing;

namespace Zalledor.Services.Printing.AllarenDocuments
{
	/// <summary/>
	[System.Diagnostics.DebuggerDisplay("{Value}")]
	public class VpdFlyElement
	{
		/// <summary/>
		public VpdStyle Style { get; } = new VpdStyle();

		/// <summary/>
		public VpdElementType ElementType { get; set; }

		/// <summary/>
		public string ElementTypeKind { get; set; }

		/// <summary/>
		public Image Image { get; set; }

		/// <summary/>
		public string Value { get; set; }

		/// <summary>
		/// Gets or sets horizontal offest in 1/10 mm.
		/// </summary>
		public int XOffset { get; set; }

		/// <summary>
		/// Gets or sets vertical offest in 1/10 mm.
		/// </summary>
		public int YOffset { get; set; }

		/// <summary/>
		public VpdLength Width { get; set; }

		/// <summary/>
		public VpdLength Height { get; set; }

		/// <summary/>
		public VpdFlyElementAlignment VerticalAlignment { get; set; }

		/// <summary/>
		public VpdFlyElementAlignment HorizontalAlignment { get; set; }
	}
}
