/*
 * Runs the current command and keeps a stack of its undo actions. SetCommand must be called before
 * Do. Each Do records the Unexecute of the command set at that moment, and Undo pops the newest
 * entry and does nothing when the stack is empty.
 */
using System.Collections.Generic;
using System.Linq;

namespace PrimeFramework.Statement.Command
{
	public class Invoker
	{
		private ICommand _cmd;

		private readonly List<System.Action> _undoActions = new List<System.Action>();

		public void SetCommand(ICommand cmd)
		{
			_cmd = cmd;
		}

		public void Do()
		{
			_cmd.Execute();
			_undoActions.Add(_cmd.Unexecute);
		}

		public void Undo()
		{
			var action = _undoActions.LastOrDefault();
			if (action == null)
			{
				return;
			}
			action();
			_undoActions.RemoveAt(_undoActions.Count - 1);
		}
	}
}
