/*
 * Wraps an execute action and an optional undo action as a command. If either action is null, that
 * call does nothing.
 */
using System;

namespace PrimeFramework.Statement.Command
{
	public class SimpleCommand : ICommand
	{
		private readonly Action _execute;
		private readonly Action _unexecute;

		public SimpleCommand(Action execute, Action unexecute = null)
		{
			_execute = execute;
			_unexecute = unexecute;
		}

		public void Execute()
		{
			if (_execute == null)
			{
				return;
			}
			_execute();
		}

		public void Unexecute()
		{
			if (_unexecute == null)
			{
				return;
			}
			_unexecute(); 
		}
	}
}
