namespace JALRERA.UI
{
	/// <summary>
	/// Dialog layout. Serialized in Dialog, so the order is fixed.
	/// </summary>
	public enum DialogStyle
	{
		YesNo,
		OK,
		MessageOnly,
		Progress,
		InputField,
		Share,
		Events
	}
}
