namespace Zalledor.Services.Printing.AllarenDocuments
{
	/// <summary>
	/// Horizontal alignment of an element: near (left), center or far (right).
	/// </summary>
	public enum VpdAlignment
	{
		Near,
		Center,
		Far,
	}
}
