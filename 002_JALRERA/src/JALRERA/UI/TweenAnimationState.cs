namespace JALRERA.UI
{
	/// <summary>
	/// What TweenBaseObject.OnShowObservable / OnCloseObservable report.
	/// </summary>
	public enum TweenAnimationState
	{
		Start,
		Completed
	}
}
