using UnityEngine;

namespace JALRERA.Utility
{
	/// <summary>
	/// Folders the app writes to.
	/// </summary>
	public static class DataPath
	{
		/// <summary>
		/// The app's own data folder, on platforms without a dedicated one in SystemManager.
		/// </summary>
		public static string BaseDirectory()
		{
			return Application.persistentDataPath;
		}
	}
}
