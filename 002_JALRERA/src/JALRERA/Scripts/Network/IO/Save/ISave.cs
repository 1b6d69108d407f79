using System;
using UniRx;

namespace JALRERA.Scripts.Network.IO.Save
{
	/// <summary>
	/// Writes data to one place (local file, Firebase).
	/// </summary>
	public interface ISave
	{
		IObservable<Unit> SaveAsObservable(ISaveCondition condition);
	}
}
