using System.Collections.Generic;
using System.Linq;

namespace PrimeFramework.Statement.Command
{
	/// <summary>
	/// Keeps one current command and a stack of its undo actions.
	/// </summary>
	public class Invoker
	{
		private ICommand _cmd;

		private readonly List<System.Action> _list = new List<System.Action>();

		public void SetCommand(ICommand cmd)
		{
			_cmd = cmd;
		}

		/// <summary>
		/// Each call pushes an undo, even when the same command is run again.
		/// </summary>
		public void Do()
		{
			_cmd.Execute();
			_list.Add(_cmd.Unexecute);
		}

		/// <summary>
		/// Does nothing when the stack is empty.
		/// </summary>
		public void Undo()
		{
			var action = _list.LastOrDefault();
			if (action == null)
			{
				return;
			}
			action();
			_list.RemoveAt(_list.Count - 1);
		}
	}
}
