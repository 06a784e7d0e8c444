namespace Zalledor.Services.Printing.AllarenDocuments
{
	/// <summary>
	/// Side of the page a fly element's offset is measured from: the near margin (top or left) or
	/// the far one (bottom or right).
	/// </summary>
	public enum VpdFlyElementAlignment
	{
		AfterNearMargin,
		BeforeFarMargin,
		AfterFarMargin,
	}
}
