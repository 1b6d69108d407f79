namespace JALRERA.UI
{
	/// <summary>
	/// Drag state of a BaseListContents scroll view.
	/// </summary>
	public enum ScrollState
	{
		Wait,
		BeginDrag,
		Drag,
		EndDrag
	}
}
