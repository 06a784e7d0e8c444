namespace Zalledor.Services.Printing.AllarenDocuments
{
	/// <summary>
	/// Unit of a <see cref="VpdLength"/>.
	/// </summary>
	public enum VpdSizeUnit
	{
		/// <summary>Millimetres (characters on a matrix printer).</summary>
		MillimetersOrCharacters,
		/// <summary>Percent of the available length.</summary>
		Percent,
		/// <summary>The rest of the available length ("*").</summary>
		Star,
		/// <summary>Sized by the content.</summary>
		Auto,
	}
}
