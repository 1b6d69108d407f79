namespace JALRERA.UI
{
	/// <summary>
	/// Where ShareItems posts.
	/// </summary>
	public enum ShareType
	{
		Twitter,
		Facebook,
		LINE
	}
}
