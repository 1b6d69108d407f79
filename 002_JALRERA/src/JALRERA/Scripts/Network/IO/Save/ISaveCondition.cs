namespace JALRERA.Scripts.Network.IO.Save
{
	/// <summary>
	/// What a save writes, and where.
	/// </summary>
	public interface ISaveCondition
	{
		string Path { get; set; }
		object Data { get; set; }
	}
}
