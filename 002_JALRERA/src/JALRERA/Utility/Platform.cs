using UnityEngine;

namespace JALRERA.Utility
{
	/// <summary>
	/// The platform the app runs on.
	/// </summary>
	public static class Platform
	{
		public static bool IsIOS
		{
			get { return Application.platform == RuntimePlatform.IPhonePlayer; }
		}

		public static bool IsAndroid
		{
			get { return Application.platform == RuntimePlatform.Android; }
		}
	}
}
