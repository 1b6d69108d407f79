using System;
using UniRx;

namespace JALRERA.Games
{
	/// <summary>
	/// A part of the save data that fills itself from a server answer (its own key of the JSON).
	/// </summary>
	public interface IDataContent
	{
		/// <summary>
		/// Reads this part from json; emits once and completes, or ends with OnError when the
		/// answer lacks it.
		/// </summary>
		IObservable<Unit> JsonConvertAsObservable(string json);
	}
}
