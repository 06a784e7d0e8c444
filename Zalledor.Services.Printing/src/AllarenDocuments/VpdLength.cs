/*
 * Holds a size as a unit plus an integer value. Star carries 0 and prints as "*"; every unit other
 * than Percent and Star prints as millimetres, as in "25 mm".
 */
namespace Zalledor.Services.Printing.AllarenDocuments
{
	/// <summary/>
	public struct VpdLength
	{
		/// <summary/>
		public static readonly VpdLength Star = new VpdLength(VpdSizeUnit.Star, 0);

		/// <summary/>
		public VpdSizeUnit Unit { get; }

		/// <summary/>
		public int Value { get; }

		/// <summary/>
		public VpdLength(VpdSizeUnit unit, int value)
		{
			Unit = unit;
			Value = value;
		}

		/// <summary/>
		public override string ToString()
		{
			if (Unit == VpdSizeUnit.Star) return "*";
			return $"{Value} {(Unit == VpdSizeUnit.Percent ? "%" : "mm")}";
		}
	}
}
