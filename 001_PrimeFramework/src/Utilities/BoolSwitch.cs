/*
 * Returns the stored value once per read and then replaces it with the switching value. Example:
 * new BoolSwitch(true, false) yields true on the first read, then false on every later read until
 * Value is set again.
 */
namespace PrimeFramework.Utilities
{
	/// <summary>
	/// Bool値が呼び出された場合に、自動的に切り替えを行うクラスです。
	/// Bool値を交互に返す必要がある場合に使用してください。
	/// </summary>
	public sealed class BoolSwitch
	{
		private readonly bool _switching;
		private bool _value;
		
		private BoolSwitch()
		{
		}
		
		public BoolSwitch(bool defaultBool, bool switchingBool)
		{
			Value = defaultBool;
			_switching = switchingBool;
		}

		/// <summary>
		/// <para>初期値を関数呼び出しで返し、呼び出しが行われると自動的に切り替わるプロパティです。</para>
		/// </summary>
		public bool Value
		{
			get
			{
				var value = _value;
				_value = _switching;
				return value;
			}
			set
			{
				_value = value;
			}
		}
	}
}
