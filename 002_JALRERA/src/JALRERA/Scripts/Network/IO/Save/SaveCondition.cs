/*
 * Carries the object to serialize and the destination path, either a file path or a Firebase
 * reference path, for one save call.
 */
namespace JALRERA.Scripts.Network.IO.Save
{
	/// <summary>
	/// 保存する条件
	/// </summary>
	public class SaveCondition : ISaveCondition
	{
		public SaveCondition(object data, string path)
		{
			Data = data;
			Path = path;
		}

		#region ISaveCondition implementation

		public string Path { get; set; }
		public object Data { get; set; }

		#endregion
	}
}
