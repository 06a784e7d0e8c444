using System.Drawing;

namespace Zalledor.Services.Printing.AllarenDocuments
{
	/// <summary/>
	public class VpdStyle
	{
		/// <summary/>
		public string FontName { get; set; }

		/// <summary/>
		public FontStyle FontStyle { get; set; }

		/// <summary/>
		public int FontSize { get; set; }

		/// <summary/>
		public VpdBorder Border { get; set; }

		/// <summary/>
		public VpdAlignment Alignment { get; set; }

		/// <summary/>
		public Color BackColor { get; set; }
	}
}
