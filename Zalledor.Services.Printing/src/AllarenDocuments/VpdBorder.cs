using System;

namespace Zalledor.Services.Printing.AllarenDocuments
{
	/// <summary>
	/// Sides of an element that draw a border. The values are those of the report's BorderSide,
	/// which the report generator casts to.
	/// </summary>
	[Flags]
	public enum VpdBorder
	{
		None = 0,
		Left = 1,
		Top = 2,
		Right = 4,
		Bottom = 8,
	}
}
